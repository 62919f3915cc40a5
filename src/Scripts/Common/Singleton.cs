using UnityEngine;

namespace Scripts.Common
{
    /// <summary>
    /// Base for the scene objects that exist once. Instance finds the scene's object on first use,
    /// so it can be read before that object's own Awake has run.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance equals null, so a scene built anew is found again.
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<T>();
                }
                return m_instance;
            }
        }
    }
}
