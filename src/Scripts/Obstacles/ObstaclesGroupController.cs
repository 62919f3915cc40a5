/*
 * Manages one chunk of obstacles. It keeps the coins and horizontal obstacles found among its
 * children at Awake, patrols every horizontal obstacle each frame, and spawns or clears them on
 * request. When the player enters the chunk's trigger, it resets the coins, clears the obstacles
 * and hands itself back to the obstacles manager. A restart does the same reset and also restores
 * the local position recorded at Awake. The ChunkStart and ChunkEnd children mark the chunk's top
 * and bottom.
 */
#region Using Directives

using UnityEngine;

using Scripts.Core;
#endregion

namespace Scripts.Obstacles
{
    public class ObstaclesGroupController : MonoBehaviour
    {
        #region Variables

        [SerializeField] private ObstaclesManager obstaclesManager;

        private Coin[] coins;
        private int coinsCount;

        private HorizontalObstacle[] horizontalObstacles;
        private int horizontalObstaclesCount;

        private Transform chunkStart;
        private Transform chunkEnd;
        private Vector3 startLocalPosition;
        #endregion

        #region Unity Events

        protected void Awake()
        {
            // This is recorded before anything moves the chunk, so a restart can return it here.
            startLocalPosition = transform.localPosition;
            InitEdgePoints();

            // These are fetched once. GetComponentsInChildren skips inactive children by default,
            // so anything inactive at Awake is never reset or patrolled.
            coins = GetComponentsInChildren<Coin>();
            coinsCount = coins.Length;

            horizontalObstacles = GetComponentsInChildren<HorizontalObstacle>();
            horizontalObstaclesCount = horizontalObstacles.Length;
        }

        private void InitEdgePoints()
        {
            // The markers are looked up by name among direct children, while SetStartEndPoints
            // skips them by tag, so each marker needs both the right name and the right tag.
            chunkStart = transform.FindChild("ChunkStart");
            chunkEnd = transform.FindChild("ChunkEnd");
        }

        public void OnGameRestart()
        {
            ResetCoins();
            ResetPosition();
            ClearObstacles();
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (!collision.CompareTag("Player"))
            {
                return;
            }

            ResetCoins();
            ClearObstacles();
            obstaclesManager.OnObstaclesOutOfView(this);
        }
        #endregion

        #region Private Methods

        void ResetCoins()
        {
            for (int index = 0; index < coinsCount; index++)
            {
                coins[index].Reset();
            }
        }

        public Vector3 GetBottomPosition()
        {
            return chunkEnd.position;
        }

        void ResetPosition()
        {
            transform.localPosition = startLocalPosition;
        }

        protected void Update()
        {
            PatrolObstacles();
        }

        void PatrolObstacles()
        {
            float deltaTime = Time.deltaTime;
            for (int index = 0; index < horizontalObstaclesCount; index++)
            {
                horizontalObstacles[index].Patrol(deltaTime);
            }
        }

        void ClearObstacles()
        {
            for (int index = 0; index < horizontalObstaclesCount; index++)
            {
                horizontalObstacles[index].Clear();
            }
        }
        #endregion

        #region Public Methods

        public void SpawnObstacles()
        {
            for (int index = 0; index < horizontalObstaclesCount; index++)
            {
                horizontalObstacles[index].SpawnObstacle();
            }
        }

        public void SetStartEndPoints()
        {
            InitEdgePoints();

            Transform highest = null;
            Transform lowest = null;
            // Iterating a Transform visits direct children only. The markers are skipped so they
            // don't become their own extremes; on a tie, the first child found is kept.
            foreach (Transform childObj in transform)
            {
                if (childObj.CompareTag("ChunkStart") || childObj.CompareTag("ChunkEnd"))
                {
                    continue;
                }

                if (highest == null)
                {
                    highest = childObj;
                    lowest = childObj;
                    continue;
                }

                if (highest.position.y < childObj.position.y)
                {
                    highest = childObj;
                }

                if (lowest.position.y > childObj.position.y)
                {
                    lowest = childObj;
                }
            }

            // With no children other than the markers there are no bounds, so the markers stay
            // where they are.
            if (highest == null)
            {
                Debug.LogError("Childre not found");
                return;
            }

            Vector3 position = highest.position;
            // Only the extreme child's y and z are kept; both markers get the same x of -6.
            position.x = -6f;
            chunkStart.position = position;

            position = lowest.position;
            position.x = -6f;
            chunkEnd.position = position;
        }
        #endregion
    }
}
