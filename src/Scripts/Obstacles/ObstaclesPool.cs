/*
 * Maps each theme to its obstacle prefabs and speed, and serves the current theme's entry to
 * spawners. The list set in the inspector becomes a dictionary at Awake. OnThemeChanged switches
 * the current entry and then broadcasts the theme-change event, so listeners such as horizontal
 * obstacles pick up the new entry when they respawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Scripts.Background;
using Scripts.Common;
using Scripts.Core;

namespace Scripts.Obstacles
{
    public class ObstaclesPool : Singleton<ObstaclesPool>
    {
        #region Variables

        [SerializeField] private List<ObstacleHelper> obstacleHelpers;

        private Dictionary<Themes, ObstacleHelper> obstacleHelpersDict;

        private ObstacleHelper currentObstacleHelper;
        private Themes currentTheme;
        #endregion

        #region Unity Events

        protected void Awake()
        {
            InitCache();
        }

        void InitCache()
        {
            obstacleHelpersDict = new Dictionary<Themes, ObstacleHelper>(new ThemesTypeComparer());

            foreach (ObstacleHelper obstacleHelper in obstacleHelpers)
            {
                // Dictionary.Add throws on a duplicate key, so each theme may appear in the list
                // only once.
                obstacleHelpersDict.Add(obstacleHelper.theme, obstacleHelper);
            }

            // currentTheme still holds the enum's default zero value here, so the list needs an
            // entry for that value or the indexer throws KeyNotFoundException.
            currentObstacleHelper = obstacleHelpersDict[currentTheme];
        }

        public void OnThemeChanged(Themes newTheme)
        {
            currentTheme = newTheme;
            currentObstacleHelper = obstacleHelpersDict[currentTheme];

            // The entry is switched before the event fires, so handlers that call
            // GetObstacleHelper already get the new theme's entry.
            EventsManager.TriggerThemeChanged(currentTheme); //notify other objects
        }
        #endregion

        #region Public Methods

        public ObstacleHelper GetObstacleHelper()
        {
            return currentObstacleHelper;
        }

        public void SpawnVerticalObstacle(Vector3 position)
        {
            currentObstacleHelper.verticalPrefab.Spawn(position);
        }
        #endregion

        #region Nested Types

        [Serializable]
        public class ObstacleHelper
        {
            public Themes theme;

            [Space(5)]
            public GameObject horizontalPrefab;
            public float horizontalMoveSpeed;
            public AnimationCurve horizontalMoveCurve;

            [Space(5)]
            public GameObject verticalPrefab;
        }

        public struct ThemesTypeComparer : IEqualityComparer<Themes>
        {
            public bool Equals(Themes x, Themes y)
            {
                return x == y;
            }

            public int GetHashCode(Themes obj)
            {
                return (int)obj;
            }
        }
        #endregion
    }
}
