/*
 * Asset, created from the Shop/GachaPrizes menu, that holds the prize list edited in the
 * inspector; the indexer and Length pass straight through to that array.
 */
using UnityEngine;
using Scripts.Core;

[CreateAssetMenu(fileName = "GachaPrizes", menuName = "Shop/GachaPrizes")]
public class GachaPrizes : ScriptableObject
{
    [SerializeField]
    private GachaPrize[] list;

    /// <summary>
    /// An index outside 0..Length-1 throws, because no bounds check is added here.
    /// </summary>
    public GachaPrize this[int index]
    {
        get
        {
            return list[index];
        }
        set
        {
            this.list[index] = value;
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
