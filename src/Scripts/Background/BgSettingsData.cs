#region Using Directives

using System;
using UnityEngine;
#endregion

namespace Scripts.Background
{
    /// <summary>
    /// Хранит данные для спрайта фона
    /// </summary>
    [Serializable]
    public class BgSettingsData
    {
        /// <summary>
        /// Sprite settings for one theme: how long it stays active and how fast its UV scrolls.
        /// </summary>
        public Themes type;
        public Sprite sprite;
        public float time; //время активности фона
        public float scrollSpeed; //скорость сдвига UV
    }
}
