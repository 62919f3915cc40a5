/*
 * A read-only indexed view over a serialized array of ShopItem entries kept in an asset, passing
 * the indexer and Length straight to the array.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShopGoods", menuName = "Shop/ShopGoods")]
public class ShopGoods : ScriptableObject
{
    [SerializeField]
    private ShopItem[] list;

    public ShopItem this[int index]
    {
        get
        {
            return list[index];
        }
    }

    public int Length
    {
        get
        {
            return list.Length;
        }
    }
}
