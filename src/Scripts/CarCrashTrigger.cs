/*
 * Plays a crash animation and bursts 30 particles when a collider tagged Player enters this 2D
 * trigger; both restart and revive return it to idle.
 */
using Scripts.Common;
using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// At crash with player change animation and spawn crash particles
    /// </summary>
    public class CarCrashTrigger : MonoBehaviour
    {
        [SerializeField] private ParticleSystem crashParticles;
        private Animator animator;

        private void Start()
        {
            animator = GetComponent<Animator>();

            EventsManager.GameRestart += OnGameRestart;
            EventsManager.OnRevive += OnGameRestart;
        }

        private void OnDestroy()
        {
            EventsManager.GameRestart -= OnGameRestart;
            EventsManager.OnRevive -= OnGameRestart;
        }

        private void OnGameRestart()
        {
            // Playing from normalized time 0 on layer 0 restarts the idle state even if it is
            // already playing.
            animator.Play("CarIdle", 0, 0);
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Only the player triggers the crash; other colliders are ignored.
            if (collision.CompareTag("Player"))
            {
                animator.Play("CarCrash", 0, 0);

                crashParticles.Emit(30);
            }
        }
    }
}
