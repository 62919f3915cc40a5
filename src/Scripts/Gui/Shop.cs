/*
 * Empty component whose Start and Update methods do nothing.
 */
using UnityEngine;

namespace Scripts.Gui 
{
    public class Shop : MonoBehaviour
    {
        private void Start()
        {
        }

        void Update()
        {
        }
    }
}
