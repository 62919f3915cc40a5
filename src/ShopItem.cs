/*
 * Serializable shop data: ShopItemData pairs an item with its saved state, and ShopItem holds an
 * item's price, opened sprite and its closed, opened and selected clips.
 */
using Scripts.Core;
using UnityEngine;

[System.Serializable]
public class ShopItemData
{
    public Items item;
    public ItemState state;
}

[System.Serializable]
public class ShopItem
{
    [HideInInspector]
    public string name;
    public Items item;
    public int price;
    public Sprite openedImage;
    public AnimationClip clipsClosed;
    public AnimationClip clipsOpened;
    public AnimationClip clipsSelected;
}
