/*
 * Recycles obstacle groups, taken from this object's children, to build an endless column of
 * obstacles. Inactive children go into a pool. When a group leaves view it is deactivated, and a
 * random pooled group is placed 3 units below the lowest active group and spawned. Restart resets
 * every group and starts again from the first two children. Revive recycles the topmost active
 * group in the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using Scripts.Obstacles;
using Scripts.Common;

namespace Scripts.Core
{
    public class ObstaclesManager : MonoBehaviour
    {
        private Transform _transform;

        /// <summary>
        /// Every child group, in child order; the first two are the starting pair, so there must be
        /// at least two children.
        /// </summary>
        private ObstaclesGroupController[] obstacleGroups;
        /// <summary>
        /// Holds only inactive groups. Groups are added when deactivated and removed once placed.
        /// </summary>
        private List<ObstaclesGroupController> obstaclesPool;
        private int groupsCount;

        private void Awake()
        {
            _transform = transform;
            groupsCount = _transform.childCount;
            obstacleGroups = new ObstaclesGroupController[groupsCount];
            obstaclesPool = new List<ObstaclesGroupController>(groupsCount);
            for (int i = 0; i < groupsCount; i++)
            {
                obstacleGroups[i] = _transform.GetChild(i).gameObject.GetComponent<ObstaclesGroupController>();
                // Children already active in the scene stay out of the pool, because they are in
                // use.
                if (!obstacleGroups[i].gameObject.activeSelf)
                {
                    obstaclesPool.Add(obstacleGroups[i]);
                }
            }

            EventsManager.GameRestart += OnGameRestart;
            EventsManager.OnRevive += OnRevive;
        }

        private void Start()
        {
            // Only the first two children are spawned here, so those two are expected to start
            // active.
            obstacleGroups[0].SpawnObstacles();
            obstacleGroups[1].SpawnObstacles();
        }

        private void ResetObstaclesPool()
        {
            obstaclesPool.Clear();
            for (int i = 0; i < groupsCount; i++)
            {
                if (!obstacleGroups[i].gameObject.activeSelf)
                {
                    obstaclesPool.Add(obstacleGroups[i]);
                }
            }
        }

        private void OnDestroy()
        {
            EventsManager.GameRestart -= OnGameRestart;
            EventsManager.OnRevive -= OnRevive;
        }

        private void OnRevive()
        {
            OnObstaclesOutOfView(FindTopActiveObstacle());
        }

        private void OnGameRestart()
        {
            RestartObstacles();
            var obstacle0 = obstacleGroups[0];
            // Every group was deactivated just above, so the starting pair is reactivated before
            // spawning. The pool is rebuilt afterwards so it holds exactly the groups left
            // inactive.
            obstacle0.gameObject.SetActive(true);
            obstacle0.SpawnObstacles();

            var obstacle1 = obstacleGroups[1];
            obstacle1.gameObject.SetActive(true);
            obstacle1.SpawnObstacles();

            ResetObstaclesPool();
        }

        public void OnObstaclesOutOfView(ObstaclesGroupController obstaclesGroup)
        {
            obstaclesGroup.gameObject.SetActive(false);
            // The leaving group joins the pool before the pick, so the pool is never empty at that
            // point. The same group may be drawn again and moved straight back down.
            obstaclesPool.Add(obstaclesGroup);

            var newObstacle = GetRandomObstacle();
            var activeObstacle = FindActiveObstacle();

            // The new group sits 3 units below the lowest active group's bottom, with x reset to
            // 0, so the column grows downward.
            var bottom = activeObstacle.GetBottomPosition();
            bottom.x = 0;
            bottom.y -= 3f;
            newObstacle.transform.position = bottom;
            newObstacle.gameObject.SetActive(true);
            newObstacle.SpawnObstacles();
            // It leaves the pool only after it is placed and active.
            obstaclesPool.Remove(newObstacle);
        }

        private ObstaclesGroupController GetRandomObstacle()
        {
            // Random.Range with int arguments excludes the maximum, so any index from 0 to Count-1
            // can be picked.
            return obstaclesPool[Random.Range(0, obstaclesPool.Count)];
        }

        /// <summary>
        /// Returns the active group with the smallest y, the lowest one, or null if none is active.
        /// Ties keep the earlier child.
        /// </summary>
        private ObstaclesGroupController FindActiveObstacle()
        {
            ObstaclesGroupController obstacle = null;
            for (int i = 0; i < groupsCount; i++)
            {
                var obs = obstacleGroups[i];
                if (!obs.gameObject.activeSelf)
                    continue;

                if (obstacle == null)
                {
                    obstacle = obs;
                }
                else if (obs.transform.position.y < obstacle.transform.position.y)
                {
                    obstacle = obs;
                }
            }

            return obstacle;
        }

        /// <summary>
        /// Mirror of FindActiveObstacle that keeps the largest y instead. On revive, the group
        /// furthest above is the one that gets recycled.
        /// </summary>
        private ObstaclesGroupController FindTopActiveObstacle()
        {
            ObstaclesGroupController obstacle = null;
            for (int i = 0; i < groupsCount; i++)
            {
                var obs = obstacleGroups[i];
                if (!obs.gameObject.activeSelf)
                    continue;

                if (obstacle == null)
                {
                    obstacle = obs;
                }
                else if (obs.transform.position.y > obstacle.transform.position.y)
                {
                    obstacle = obs;
                }
            }

            return obstacle;
        }

        private void RestartObstacles()
        {
            for (int i = 0; i < groupsCount; i++)
            {
                obstacleGroups[i].OnGameRestart();
                obstacleGroups[i].gameObject.SetActive(false);
            }
        }
    }
}
