/*
 * An asset, added to Unity's create-asset menu, that holds a movement curve and a speed for
 * horizontal obstacles and another pair for falling obstacles.
 */
#region Using Directives

using UnityEngine;
#endregion

namespace Scripts.Obstacles
{
    /// <summary>
    /// Хранит данные для указанного препятствия
    /// </summary>
    [CreateAssetMenu(fileName = "ObstaclesSettings", menuName = "SO obstacles settings")]
    public class ObstaclesSettings : ScriptableObject
    {
        [Header("Horizontal")]
        public AnimationCurve horizontalMoveCurve;

        public float horizontalMoveSpeed;

        [Header("Falling")]
        public AnimationCurve fallingMoveCurve;

        public float fallingMoveSpeed;
    }
}
