/*
 * Drops falling obstacles above the player at random intervals while a fall is under way. One
 * coroutine does the throwing. The start-fall and revive events stop any running loop and start a
 * fresh one, and game over stops it, so at most one loop runs at a time. The event subscriptions
 * live from Start to OnDestroy, so disabling the component does not stop it from listening.
 */
#region Using Directives

using UnityEngine;
using System.Collections;

using Scripts.Common;
using Scripts.Core;

#endregion

namespace Scripts.Obstacles
{
    public class FallingObstaclesManager : MonoBehaviour
    {
        #region Variables

        [SerializeField] private float minDelay;

        [SerializeField] private float maxDelay;

        [SerializeField] private float upOffset;

        private ObstaclesPool obstaclesPool;

        private PlayerController playerController;

		private Transform playerTransform;

		private Coroutine throwObstaclesCoroutine;

		private Vector3 throwFrom;
        #endregion

        #region Unity Events

        void Start()
        {
            playerController = FindObjectOfType<PlayerController>();
			playerTransform = playerController.transform;
			// Only the y offset is used; x and z are 0, so the sum lands directly above the player,
			// at its depth.
			throwFrom = new Vector3(0, upOffset, 0);

            obstaclesPool = Singleton<ObstaclesPool>.Instance;

            EventsManager.StartFall += OnStartFall;
			EventsManager.GameOver += OnGameOver;
            EventsManager.OnRevive += OnStartFall;
        }

		void OnDestroy()
		{
			EventsManager.StartFall -= OnStartFall;
			EventsManager.GameOver -= OnGameOver;
            EventsManager.OnRevive -= OnStartFall;
		}
        #endregion

        #region Private Methods

        void OnGameOver(bool newRecord)
		{
			StopThrowing();
		}

		void OnStartFall()
		{
			// Stopping first keeps a repeated start or revive from leaving an extra loop running.
			StopThrowing();
			throwObstaclesCoroutine = StartCoroutine(ThrowObstacles());
		}

		void StopThrowing()
		{
			if (throwObstaclesCoroutine != null)
			{
				StopCoroutine(throwObstaclesCoroutine);
				throwObstaclesCoroutine = null;
			}
		}

		IEnumerator ThrowObstacles()
		{
			while(true)
			{
				// The float overload of Random.Range can return either bound; for example, 1 and 3
				// give waits anywhere from one to three seconds.
				yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
				obstaclesPool.SpawnVerticalObstacle(playerTransform.position + throwFrom);
			}
		}
        #endregion
    }
}
