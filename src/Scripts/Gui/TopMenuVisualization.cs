/*
 * Keeps a coin count label in step with coin events. Each collected coin adds one to the local
 * count. An amount-changed event replaces the count with the given total. Both events rewrite the
 * label and fire the animator's "Collect" trigger.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Gui 
{
    public class TopMenuVisualization : MonoBehaviour
    {
        [SerializeField] private Text coinsLabel;

        private int coinsAmount;
        private Animator m_animator;

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            Common.EventsManager.CoinCollected += OnCoinCollected;
            Common.EventsManager.CoinsAmountChanged += OnCoinsAmountChanged;
        }

        private void OnDestroy()
        {
            Common.EventsManager.CoinCollected -= OnCoinCollected;
            Common.EventsManager.CoinsAmountChanged -= OnCoinsAmountChanged;
        }

        /// <summary>
        /// Overwrites the count, so any local increments from OnCoinCollected are replaced by the
        /// reported total.
        /// </summary>
        void OnCoinsAmountChanged(int currentCoins)
        {
            coinsAmount = currentCoins;
            coinsLabel.text = coinsAmount.ToString();
            m_animator.SetTrigger("Collect");
        }

        private void OnCoinCollected(Vector3 position) {
            coinsAmount++;
            coinsLabel.text = coinsAmount.ToString();
            m_animator.SetTrigger("Collect");
        }
    }
}
