/*
 * Serializable prize entry: a currency or shop-item type with its value and probability.
 */
using UnityEngine;
using Scripts.Core;

[System.Serializable]
public class GachaPrize
{
    public enum Type { Currency, ShopItem }

    public Type type;
    public int value;    
    public int probability;
}
