/*
 * Scrolls the background sprite's texture and swaps it on a timer while a fall is running, telling
 * the obstacle pool each time the theme changes. EventsManager handlers start the cycle on a fall
 * or a revive, stop it on game over, and rewind it to the first entry on restart. Update does its
 * work only while the cycle is running.
 */
#region Using Directives

using UnityEngine;

using Scripts.Common;
using Scripts.Obstacles;
#endregion

namespace Scripts.Background
{
    /// <summary>
    /// Cycles the backgrounds while the player falls: each entry stays for its time, scrolling its
    /// UV, then the next entry's theme begins.
    /// </summary>
    public class BackgroundController : MonoBehaviour
    {
        #region Variables

        [SerializeField] private BgSettingsSO bgSettings;

        [SerializeField] private SpriteRenderer bgRenderer;

        private ObstaclesPool obstaclesPool;

        private int currentIndex;

        private float activeTime;

        private Vector2 uvOffset;

        private bool running;
        #endregion

        #region Unity Events

        void Awake()
        {
            // The pool is looked up at Awake, before any theme change can be sent to it.
            obstaclesPool = Singleton<ObstaclesPool>.Instance;
            ShowBackground();

            EventsManager.StartFall += OnStartFall;
            EventsManager.OnRevive += OnStartFall;
            EventsManager.GameOver += OnGameOver;
            EventsManager.GameRestart += OnGameRestart;
        }

        void OnDestroy()
        {
            EventsManager.StartFall -= OnStartFall;
            EventsManager.OnRevive -= OnStartFall;
            EventsManager.GameOver -= OnGameOver;
            EventsManager.GameRestart -= OnGameRestart;
        }

        void Update()
        {
            if (!running)
            {
                return;
            }

            // The current entry is read every frame, so its scroll speed and time apply until the
            // index moves.
            BgSettingsData current = bgSettings.bgSettingsData[currentIndex];
            // uvOffset only grows: it carries over from entry to entry and is not reset on
            // restart.
            uvOffset.y += current.scrollSpeed * Time.deltaTime;
            bgRenderer.material.mainTextureOffset = uvOffset;

            activeTime += Time.deltaTime;
            // With three entries and a time of 10, reaching 10 seconds moves index 0 to 1, and
            // from index 2 the modulo wraps back to 0. Any time past the limit is dropped rather
            // than carried over.
            if (activeTime >= current.time)
            {
                activeTime = 0f;
                currentIndex = (currentIndex + 1) % bgSettings.bgSettingsData.Count;
                ShowBackground();
                obstaclesPool.OnThemeChanged(bgSettings.bgSettingsData[currentIndex].type);
            }
        }
        #endregion

        #region Private Methods

        void ShowBackground()
        {
            bgRenderer.sprite = bgSettings.bgSettingsData[currentIndex].sprite;
        }

        void OnStartFall()
        {
            running = true;
        }

        void OnGameOver(bool newRecord)
        {
            running = false;
        }

        /// <summary>
        /// Goes back to the first entry and its theme. This runs before the player's own restart,
        /// which then resets the speed that the theme change raised.
        /// </summary>
        void OnGameRestart()
        {
            running = false;
            activeTime = 0f;
            // When already at the first entry, nothing is redrawn and no theme change is sent.
            if (currentIndex != 0)
            {
                currentIndex = 0;
                ShowBackground();
                obstaclesPool.OnThemeChanged(bgSettings.bgSettingsData[currentIndex].type);
            }
        }
        #endregion
    }
}
