/*
 * A trigger zone that asks the obstacle pool to spawn a falling obstacle at a set point each time
 * the player enters it; nothing limits it to one spawn.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace Scripts.Obstacles
{
    public class FallingObstacleTrigger : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Transform fallFrom;

        private ObstaclesPool obstaclesPool;
        #endregion

        #region Unity Events

        void Start()
        {
            obstaclesPool = FindObjectOfType<ObstaclesPool>();
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Player"))
            {
                obstaclesPool.SpawnVerticalObstacle(fallFrom.position);
            }
        }

        #endregion
    }
}
