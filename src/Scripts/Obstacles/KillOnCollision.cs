/*
 * Raises the obstacle-collision event when the player enters its trigger and is not invincible,
 * and marks this instance as the one that caused it. The mark is cleared each time the component
 * is enabled.
 */
using UnityEngine;

using Scripts.Common;
using Scripts.Core;

namespace Scripts.Obstacles {

    public class KillOnCollision : MonoBehaviour {

        [HideInInspector]
        public bool iPlayerKiller;

        #region Unity Methods
        private void OnTriggerEnter2D( Collider2D collision ) {
            if ( collision.CompareTag( "Player" ) ) {
                if ( PlayerController.invincible ) {
                    return;
                }

                iPlayerKiller = true;
                EventsManager.TriggerCollisionWithObstacle();
            }
        }

        #endregion

        #region EventsManager

        void OnEnable() {
            iPlayerKiller = false;
        }
        #endregion
    }
}
