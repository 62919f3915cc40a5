/*
 * One shared emitter serves every coin: on each CoinCollected event it jumps to the pickup
 * position and emits 10 particles.
 */
using UnityEngine;
using Scripts.Common;

namespace Scripts
{
    /// <summary>
    /// Handling of coin pick up
    /// </summary>
    public class CoinEmitter : MonoBehaviour
    {
        private ParticleSystem particles;
        private Transform _transform;

        private void Start()
        {
            particles = GetComponentInChildren<ParticleSystem>();
            _transform = transform;

            EventsManager.CoinCollected += OnCoinCollected;
        }

        private void OnDestroy()
        {
            EventsManager.CoinCollected -= OnCoinCollected;
        }

        private void OnCoinCollected(Vector3 postion)
        {
            // Moved before emitting so the burst starts at the collected coin.
            _transform.position = postion;
            particles.Emit(10);
        }
    }
}
