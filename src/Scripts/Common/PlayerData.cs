/*
 * Plain serializable container for BinaryFormatter; ShopItemData must also be serializable for a
 * save to succeed.
 */
using System;
using System.Collections.Generic;

namespace Scripts.Common
{
    /// <summary>
    /// Data which should save on disk and presist between game sessions
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public int coins;
        public float bestRecord;
        /// <summary>
        /// Null on a fresh instance until assigned.
        /// </summary>
        public List<ShopItemData> shopItemsData;
        /// <summary>
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime lastGachaSpinDate;
        public bool noAdsPurchased;
    }
}
