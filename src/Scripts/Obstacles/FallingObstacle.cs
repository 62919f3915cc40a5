/*
 * Moves a pooled obstacle straight down each frame and recycles it after more than ten seconds of
 * updates or on a revive event. Its speed is its own fallSpeed plus the player's speed, sampled
 * each time it is enabled. That speed stays fixed for one spawn, so a later change in the player's
 * speed does not reach it.
 */
#region Using Directives

using UnityEngine;

using Scripts.Common;
using Scripts.Core;

#endregion

namespace Scripts.Obstacles
{
    public class FallingObstacle : MonoBehaviour
    {
        #region Variables

        [SerializeField] private float fallSpeed = 1.50f;

        private Transform _transform;

        private Vector3 fallDirection = Vector3.down;

        private PlayerController playerController;

        private float playerFallSpeed;

        private float fallingTimeElapsed;

        private float currentFallSpeed;

        #endregion

        #region Unity Events

        protected void Awake()
        {
            _transform = transform;
            // This is found in Awake because OnEnable, which runs right after Awake and again on
            // each reuse, reads it through RefreshFallSpeed.
            playerController = FindObjectOfType<PlayerController>();
            RefreshFallSpeed();
        }

        void RefreshFallSpeed()
        {
            playerFallSpeed = playerController.GetCurrentSpeed();
            // For example, a fallSpeed of 1.5 and a player speed of 4 give 5.5 units per second
            // downward.
            currentFallSpeed = fallSpeed + playerFallSpeed;
        }

        void OnEnable()
        {
            // A pooled instance, recycled early on revive, starts its time afresh.
            fallingTimeElapsed = 0f;
            RefreshFallSpeed();
            EventsManager.OnRevive += OnRevive;
        }

        void OnDisable()
        {
            EventsManager.OnRevive -= OnRevive;
        }

        void OnRevive()
        {
            gameObject.Recycle();
        }

        protected void Update()
        {
            fallingTimeElapsed += Time.deltaTime;
            if (fallingTimeElapsed > 10f)
            {
                fallingTimeElapsed = 0f;
                gameObject.Recycle();
            }

            _transform.position += currentFallSpeed * Time.deltaTime * fallDirection;
        }
        #endregion
    }
}
