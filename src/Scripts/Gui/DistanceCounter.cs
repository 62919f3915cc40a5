/*
 * Shows the player's fall distance during gameplay and the best distance elsewhere. A change to
 * the Gameplay window starts a coroutine that copies PlayerController.distance into a label every
 * 0.25 s. Any other window stops that coroutine and shows the last run's distance and the stored
 * best. SetBestDistance stores the best value and refreshes those labels.
 */
using System.Collections;
using Scripts.Common;
using Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Gui 
{
    public class DistanceCounter : Singleton<DistanceCounter>
    {
        [SerializeField] private Text currentDistanceLabel;
        [SerializeField] private Text bestLabel;
        [SerializeField] private Text[] totalDistanceLabel;
        private int totalDistanceLabelsCount;
        private PlayerController playerController;
        /// <summary>
        /// Sections for positive, negative and zero values: the falling distance is negative and
        /// shows without its sign, and zero shows as "0m" and not as an empty string.
        /// </summary>
        private const string DistanceFormat = "##;0m;0m";
        private float currentBestDistance;
        private Coroutine updateDistanceRoutine;
        private readonly WaitForSeconds updateDelay = new WaitForSeconds(0.25f);

        private void Start()
        {
            // Looks up the first PlayerController in the scene once; every distance read
            // afterwards goes through this reference.
            playerController = UnityEngine.Object.FindObjectOfType<PlayerController>();
            totalDistanceLabelsCount = totalDistanceLabel.Length;
            GUIController.OnWindowChanged += OnWindowChanged;
        }

        private void OnDestroy()
        {
            GUIController.OnWindowChanged -= OnWindowChanged;
        }

        private void OnWindowChanged(GUIController.WindowType type)
        {
            if (type == GUIController.WindowType.Gameplay)
            {
                currentDistanceLabel.text = 0.ToString(DistanceFormat);
                updateDistanceRoutine = StartCoroutine(UpdateCurrentDistance());
            }
            else
            {
                // The handle is cleared after stopping, so that a later non-gameplay window change
                // does not stop the same coroutine twice.
                if (updateDistanceRoutine != null)
                {
                    StopCoroutine(updateDistanceRoutine);
                    updateDistanceRoutine = null;
                }
                RefreshBestDistanceLabel();
            }
        }

        IEnumerator UpdateCurrentDistance()
        {
            bestLabel.enabled = false;
            while (true)
            {
                currentDistanceLabel.text = playerController.distance.ToString(DistanceFormat);
                yield return updateDelay;
            }
        }

        public float GetCurrentDistance()
        {
            return playerController.distance;
        }

        public void SetBestDistance(float bestDistance)
        {
            currentBestDistance = bestDistance;
            RefreshBestDistanceLabel();
        }

        /// <summary>
        /// totalDistanceLabel needs at least two entries: index 0 shows the last run's distance and
        /// index 1 shows the best. A best value whose integer part is 0, such as -0.7, shows as
        /// "-".
        /// </summary>
        private void RefreshBestDistanceLabel()
        {
            totalDistanceLabel[0].gameObject.SetActive(false);
            var bestCurentDistance = currentBestDistance.ToString(DistanceFormat);
            var bestDistanceText = (int)currentBestDistance == 0 ? "-" : bestCurentDistance;
            currentDistanceLabel.text = bestDistanceText;
            totalDistanceLabel[0].text = playerController.distance.ToString(DistanceFormat);
            totalDistanceLabel[1].text = bestDistanceText;
            bestLabel.enabled = true;
            totalDistanceLabel[0].gameObject.SetActive(true);
        }
    }
}
