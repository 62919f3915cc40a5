/*
 * Runs the game session and owns the saved player record: coins, best distance, shop item states,
 * the last gacha spin time and the no-ads flag. Awake loads the record from disk, or builds a
 * default one, and subscribes to gameplay, shop and gacha events. Start then pushes the loaded
 * values to the shop, gacha, coin display, distance counter and player. Event handlers change the
 * record, and most of them write it straight back to disk. The static gameOver flag blocks repeat
 * hits until Restart, Revive or OnHomeClick clears it.
 */
using Scripts.Common;
using Scripts.Gui;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Scripts.Core
{
    public class GameManager : Singleton<GameManager>
    {

        /// <summary>
        /// Static, so IsGameOver can be read without an instance; it is set by the first obstacle
        /// hit and cleared by the three resume methods.
        /// </summary>
        private static bool gameOver;

        private PlayerController playerController;

        private SocialHelper socialHelper;

        private DataManager dataManager;
        private PlayerData playerData;
        private string playerDataPath;

        private DistanceCounter distanceCounter;

        public void Awake()
        {
            SoundManager.Init(5);

            playerController = FindObjectOfType<PlayerController>();

            EventsManager.CollisionWithObstacle += OnPlayerHit;
            EventsManager.CoinCollected += OnCoinCollected;

            ShopMenu.OnTryUnlockItem += OnTryUnlockItem;
            ShopMenu.OnSelectItem += OnSkinSelected;
            GachaMenu.OnPrizeEarned += OnPrizeEarned;

            distanceCounter = Singleton<DistanceCounter>.Instance;

            socialHelper = Singleton<SocialHelper>.Instance;

            LoadPlayerData();
        }

        private void OnDestroy()
        {
            EventsManager.CollisionWithObstacle -= OnPlayerHit;
            EventsManager.CoinCollected -= OnCoinCollected;

            ShopMenu.OnTryUnlockItem -= OnTryUnlockItem;
            GachaMenu.OnPrizeEarned -= OnPrizeEarned;
            ShopMenu.OnSelectItem -= OnSkinSelected;

            // Saving here keeps changes that were not saved when they happened, such as coins from
            // OnCoinCollected.
            SavePlayerData();
        }

        private void OnSkinSelected(Items item)
        {
            // Two passes keep exactly one Selected item: the current one drops to Opened, then the
            // chosen one is promoted. First throws if no item matches either search.
            ShopItemData itemData = playerData.shopItemsData.First(i => i.state == ItemState.Selected);
            itemData.state = ItemState.Opened;

            var newSelect = playerData.shopItemsData.First(i => i.item == item);
            newSelect.state = ItemState.Selected;

            Analytics.CustomEvent("SkinSelect", new Dictionary<string, object>
                {
                    { "skinId", item.ToString() },
                });

        }

        private void Start()
        {
            Debug.Log("Loaded");
            // This runs in Start rather than Awake so the shop, gacha and player objects have
            // finished their own Awake before the loaded values reach them.
            OnDatLoaded();
        }

        private void OnDatLoaded()
        {
            ShopMenu.ItemsDataLoaded(playerData.shopItemsData.ToArray());
            GachaMenu.LastSpinDateLoaded(playerData.lastGachaSpinDate);
            EventsManager.TriggerCoinsAmountChanged(playerData.coins);
            distanceCounter.SetBestDistance(playerData.bestRecord);
            playerController.OnSelectItem(playerData.shopItemsData.FirstOrDefault(s => s.state == ItemState.Selected).item);
        }

        private void LoadPlayerData()
        {
            dataManager = new DataManager();
            // Application.persistentDataPath stays in place between runs, so the record outlives
            // the app session.
            playerDataPath = string.Format("{0}/playerData", Application.persistentDataPath);
            bool success = dataManager.TryLoad(playerDataPath, out playerData);
            if (!success)
            {
                InitDefaultPlayerData();
            }
        }

        private void InitDefaultPlayerData()
        {
            playerData = new PlayerData();
            // DateTime.MinValue marks a record that has never had a gacha spin.
            playerData.lastGachaSpinDate = System.DateTime.MinValue;
            playerData.coins = 0;
            playerData.bestRecord = 0;
            playerData.shopItemsData = new List<ShopItemData>();
            // Each Items value gets one entry, built by casting the index, so this needs the enum
            // values to run 0, 1, 2 with no gaps. A three-value enum gives entries for 0, 1 and 2.
            var itemsCount = Enum.GetNames(typeof(Items)).Length;
            for (int i = 0; i < itemsCount; i++)
            {
                playerData.shopItemsData.Add(new ShopItemData
                {
                    item = (Items)i,
                    state = ItemState.Locked
                });
            }
            // The first item starts selected, so OnDatLoaded and OnSkinSelected always find a
            // Selected entry in a fresh record.
            playerData.shopItemsData[0].state = ItemState.Selected;

        }

        public float GetBestRecord()
        {
            return playerData.bestRecord;
        }

        public void NoAdsPurchased()
        {
            playerData.noAdsPurchased = true;
            SavePlayerData();
        }

        public bool IsNoAdsPurchased()
        {
            return playerData.noAdsPurchased;
        }

        private void SavePlayerData()
        {
            dataManager.Save(playerDataPath, playerData);
        }

        private void OnCoinCollected(Vector3 position)
        {
            // The count goes up with no coin-change event and no save; AddCoin, unlocks and
            // OnDestroy persist it later.
            playerData.coins++;
        }


        private void OnTryUnlockItem(Items item, int price)
        {
            // A price equal to the balance is allowed: with 50 coins and a price of 50 the balance
            // drops to 0. A price above the balance returns silently, and nothing is reported back
            // to the shop.
            if (price > playerData.coins)
                return;

            playerData.coins -= price;
            EventsManager.TriggerCoinsAmountChanged(playerData.coins);

            // UnlockItem saves, and that save also keeps the deduction made above.
            UnlockItem(item);
        }



        private void UnlockItem(Items item)
        {
            ShopItemData itemData = playerData.shopItemsData.FirstOrDefault(s => s.item == item);
            if (itemData != null)
            {
                itemData.state = ItemState.Opened;
            }
            ShopMenu.ItemUnlocked(item);

            SavePlayerData();
        }

        private void OnPrizeEarned(GachaPrize prize)
        {
            // The spin time is recorded before the prize is applied, so both prize branches save
            // it when they save.
            playerData.lastGachaSpinDate = System.DateTime.Now;
            switch (prize.type)
            {
                case GachaPrize.Type.Currency:
                    AddCoin(prize.value);
                    break;
                case GachaPrize.Type.ShopItem:
                    // For item prizes, value holds the Items index.
                    UnlockItem((Items)prize.value);
                    break;
            }

        }

        private void OnPlayerHit()
        {
            // Only the first hit of a run counts; later collisions return until a resume method
            // clears the flag.
            if (gameOver)
                return;

            SoundManager.Play("ObstacleHit");
            // IsNewRecord runs as the argument, so the best record is updated and saved before
            // GameOver listeners are called.
            EventsManager.TriggerGameOver(IsNewRecord());
            gameOver = true;


            // The distance is rounded and then negated. For example, -123.6 becomes -124 and then
            // 124.
            int dist = Mathf.RoundToInt(playerController.distance) * -1;
            int coins = playerData.coins;

            Analytics.CustomEvent("GameOver", new Dictionary<string, object>
                {
                { "distance", dist },
                { "coins", coins },
                });

        }

        public void AddCoin(int amount)
        {
            playerData.coins += amount;
            EventsManager.TriggerCoinsAmountChanged(playerData.coins);
            SavePlayerData();
        }

        private bool IsNewRecord()
        {
            // Mathf.Abs lets the counter's sign be ignored when comparing with the stored best.
            float dist = Mathf.Abs(distanceCounter.GetCurrentDistance());
            // A tie does not count as a new record: 200 against a best of 200 returns false and
            // saves nothing.
            if (dist <= playerData.bestRecord)
                return false;

            playerData.bestRecord = dist;
            distanceCounter.SetBestDistance(dist);
            socialHelper.ReportScore(Mathf.RoundToInt(dist));
            SavePlayerData();

            return true;

        }

        public void StartGame()
        {
            EventsManager.TriggerGameStart();
        }

        public void OnHomeClick()
        {
            gameOver = false;
            Time.timeScale = 1;
            EventsManager.TriggerRestart();
        }

        public void Restart()
        {
            gameOver = false;
            Time.timeScale = 1;
            GUIController.TriggerChangeToGameplay();
            EventsManager.TriggerRestart();
            EventsManager.TriggerGameStart();
        }

        public void Revive()
        {
            gameOver = false;
            Time.timeScale = 1;
            EventsManager.TriggerRevive();
        }

        /// <summary>
        /// The default record replaces the old one in memory and is pushed to listeners, but it
        /// reaches disk only on the next save.
        /// </summary>
        public void ResetAllData()
        {
            InitDefaultPlayerData();
            OnDatLoaded();
        }

        public static bool IsGameOver()
        {
            return gameOver;
        }
    }
}
