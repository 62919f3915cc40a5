/*
 * A collectible coin. When the player's collider enters its trigger while the sprite is visible,
 * it raises the coin-collected event with its position, plays a sound and hides the sprite. Sprite
 * visibility is the only state and also serves as the "already collected" flag: Reset and the
 * revive event clear it, and the game-over event sets it. The coin listens to those shared events
 * only while the component is enabled.
 */
#region Using Directives

using UnityEngine;

using Scripts.Common;

#endregion

namespace Scripts.Obstacles
{
    public class Coin : MonoBehaviour
    {
        #region Variables

        private SpriteRenderer spriteRenderer;
        private Transform _transform;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            _transform = transform;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // A hidden coin has been collected already and does not count again.
            if (collision.CompareTag("Player") && spriteRenderer.enabled)
            {
                EventsManager.TriggerCoinCollected(_transform.position);
                SoundManager.Play("CoinCollected");
                Hide(true);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The group controller calls this when its chunk is passed or the game restarts, which
        /// makes the coin collectible again.
        /// </summary>
        public void Reset()
        {
            Hide(false);
        }

        #endregion

        #region Private Methods

        void Hide(bool hide)
        {
            spriteRenderer.enabled = !hide;
        }

        #endregion

        #region Events

        void OnEnable()
        {
            EventsManager.GameOver += OnGameOver;
            EventsManager.OnRevive += OnRevive;
        }

        void OnDisable()
        {
            EventsManager.GameOver -= OnGameOver;
            EventsManager.OnRevive -= OnRevive;
        }

        void OnRevive()
        {
            Hide(false);
        }

        void OnGameOver(bool newRecord)
        {
            Hide(true);
        }

        #endregion
    }
}
