/*
 * Holds one themed obstacle as a child and moves it back and forth between the holder's own
 * position and its first child, the patrol point. The group controller drives it: SpawnObstacle
 * takes the prefab and speed from the pool's current theme entry, Patrol advances it, and Clear
 * recycles it. A theme-change event respawns it. The x scale is flipped to face the direction of
 * travel.
 */
using UnityEngine;

using Scripts.Background;
using Scripts.Common;

namespace Scripts.Obstacles
{
    public class HorizontalObstacle : MonoBehaviour
    {
        #region Variables

        private Transform _transform;

        private Transform patrolPoint;

        private ObstaclesPool obstaclesPool;

        private GameObject obstacleInstance;

        private float moveSpeed;

        /// <summary>
        /// This is the obstacle's local offset under the holder. It persists across respawns, so a
        /// new instance appears where the previous one stood.
        /// </summary>
        private Vector3 obstaclePosition = Vector3.zero;

        private Vector3 defaultScale;
        private Vector3 mirrorScale;

        private float remainingDistance;

        private Vector3 moveDirection;
        private Vector3 heading;

        private float moveDelta;

        private bool mirrored;

        #endregion

        #region Unity Events

        void Awake()
        {
            _transform = transform;
            patrolPoint = _transform.GetChild(0);
            obstaclesPool = Singleton<ObstaclesPool>.Instance;
            // The first leg is set up here only when the patrol point lies to the left. Otherwise
            // remainingDistance stays 0, the first Patrol call moves by a zero direction and
            // drives it negative, and the second call aims at the patrol point.
            mirrored = (patrolPoint.position - transform.position).normalized.x < 0;

            if (mirrored) //Зеркалим препятствие полета
            {
                heading = patrolPoint.position - transform.position;
                remainingDistance = heading.magnitude;
                moveDirection = heading / remainingDistance;
            }
        }

        void OnEnable()
        {
            EventsManager.ThemeChanged += OnThemeChanged;
        }

        void OnDisable()
        {
            EventsManager.ThemeChanged -= OnThemeChanged;
        }
        #endregion

        #region Public Methods

        public void Clear()
        {
            if (obstacleInstance == null)
            {
                return;
            }

            obstacleInstance.Recycle();
            obstacleInstance = null;
        }

        public void SpawnObstacle()
        {
            RecycleObstacle();
            ObstaclesPool.ObstacleHelper obstacleHelper = obstaclesPool.GetObstacleHelper();

            obstacleInstance = obstacleHelper.horizontalPrefab.Spawn();

            obstacleInstance.transform.SetParent(_transform);
            obstacleInstance.transform.localPosition = obstaclePosition;

            defaultScale = obstacleInstance.transform.localScale;
            // The prefab's x scale is made positive, so mirrorScale is always the exact flip of
            // defaultScale, whatever sign the prefab was saved with.
            if (defaultScale.x < 0)
            {
                defaultScale.x *= -1;
            }
            mirrorScale = defaultScale;
            mirrorScale.x *= -1;
            obstacleInstance.transform.localScale = mirrored ? mirrorScale : defaultScale;

            moveSpeed = obstacleHelper.horizontalMoveSpeed;
        }
        #endregion

        #region Private Methods

        private void RecycleObstacle()
        {
            if (obstacleInstance == null)
            {
                return;
            }

            obstacleInstance.Recycle();
            obstacleInstance = null;
        }

        /// <summary>
        /// Обновление объекта при смене темы
        /// </summary>
        private void OnThemeChanged(Themes newTheme)
        {
            SpawnObstacle(); 
        }
        #endregion
        
        public void Patrol(float deltaTime)
        {
			if (!obstacleInstance)
            {
                return;
            }

			// A leg ends only once the distance drops below zero, so it overshoots by up to one
			// step. With a step of 1 and 3 units to go, the obstacle moves four times and ends 1
			// past the target; the next heading is measured from there.
			if (remainingDistance < 0f) //func of direction
			{
				// The last leg's direction picks the next target: after moving left the obstacle
				// heads back to the holder's position, otherwise it heads to the patrol point.
				heading = (mirrored ? _transform.position : patrolPoint.position) - obstacleInstance.transform.position;
				mirrored = heading.x < 0;
				remainingDistance = heading.magnitude;
				moveDirection = heading / remainingDistance;
				obstacleInstance.transform.localScale = mirrored ? mirrorScale : defaultScale;
			}

			moveDelta = deltaTime * moveSpeed;
            obstaclePosition += moveDelta * moveDirection;
            obstacleInstance.transform.localPosition = obstaclePosition;

			remainingDistance -= moveDelta;
		}
	}
}
