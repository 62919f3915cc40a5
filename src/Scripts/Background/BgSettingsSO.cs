/*
 * An asset, added to Unity's create-asset menu, that holds a list of background entries, each with
 * a theme, sprite, active time and scroll speed.
 */
#region Using Directives

using System.Collections.Generic;
using UnityEngine;
#endregion

namespace Scripts.Background
{
    /// <summary>
    /// Хранит данные для перебора фонов
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "BgSettings", menuName = "SO bg settings")]
    public class BgSettingsSO : ScriptableObject
    {
        public List<BgSettingsData> bgSettingsData;
    }
}
