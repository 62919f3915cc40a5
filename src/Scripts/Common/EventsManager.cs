/*
 * Static event hub: each event is paired with a method that raises it only when at least one
 * handler is subscribed. Handlers run synchronously on the caller's thread. Because the events are
 * static, subscriptions outlive scenes and objects until removed, which is why subscribers detach
 * in OnDestroy.
 */
using Scripts.Background;
using UnityEngine;

namespace Scripts.Common
{
	/// <summary>
	/// SUbscribe to this events and react for they trigger from all script points
	/// </summary>
    public class EventsManager
    {
        public delegate void GameEvent();
        public static event GameEvent GameStarted;
        public static void TriggerGameStart()
        {
            // Invoking an event with no subscribers would throw a NullReferenceException, so every
            // trigger checks first.
            if(GameStarted != null)
            {
                // An exception in one handler stops the remaining handlers and propagates to
                // whoever triggered the event.
                GameStarted();
            }
        }

        public static event GameEvent GameRestart;
        public static void TriggerRestart()
        {
            if(GameRestart != null)
            {
                GameRestart();
            }
        }

        public static event GameEvent OnRevive;
        public static void TriggerRevive()
        {
            if(OnRevive != null)
            {
                OnRevive();
            }
        }

        /// <summary>
        /// Raised by CameraFollow once its intro zoom and slide finish.
        /// </summary>
        public static event GameEvent StartFall;
        public static void TriggerStartFall()
        {
            if(StartFall != null)
            {
                StartFall();
            }
        }

        public static event GameEvent CollisionWithObstacle;
        public static void TriggerCollisionWithObstacle()
        {
            if(CollisionWithObstacle != null)
            {
                CollisionWithObstacle();
            }
        }

        /// <summary>
        /// Passes the world position of the collected coin, which CoinEmitter uses to place its
        /// particle burst.
        /// </summary>
        public delegate void GameEventWithPosition(Vector3 postion);
        public static event GameEventWithPosition CoinCollected;
        public static void TriggerCoinCollected(Vector3 postion)
        {
            if(CoinCollected != null)
            {
                CoinCollected(postion);
            }
        }

        /// <summary>
        /// newRecord tells listeners whether the finished run beat the stored best.
        /// </summary>
        public delegate void GameOverEvent(bool newRecord);
        public static event GameOverEvent GameOver;
        public static void TriggerGameOver(bool newRecord)
        {
            if(GameOver != null)
            {
                GameOver(newRecord);
            }
        }

        public delegate void ThemeEvent(Themes newTheme);
        public static event ThemeEvent ThemeChanged;
        public static void TriggerThemeChanged(Themes newTheme)
        {
            if(ThemeChanged != null)
            {
                ThemeChanged(newTheme);
            }
        }

        public delegate void CoinsAmountChangedEvent(int currentCoins);
        public static event CoinsAmountChangedEvent CoinsAmountChanged;
        public static void TriggerCoinsAmountChanged(int currentCoins)
        {
            if(CoinsAmountChanged != null)
            {
                CoinsAmountChanged(currentCoins);
            }
        }

        public delegate void RewardVideoFinishEvent();
        public static event RewardVideoFinishEvent OnRewardVideoFinish;
        /// <summary>
        /// Unlike the others, this raiser has no Trigger prefix.
        /// </summary>
        public static void RewardVideoFinish()
        {
            if(OnRewardVideoFinish != null)
            {
                OnRewardVideoFinish();
            }
        }
    }
}
