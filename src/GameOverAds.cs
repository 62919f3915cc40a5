/*
 * Shows a skippable video on some game-over screens: a countdown drops by one per game over and,
 * at zero, plays the video and restarts at a random count.
 */
using UnityEngine;
using Scripts.Common;

public class GameOverAds : MonoBehaviour {

    [SerializeField]
    private int minCount;
    [SerializeField]
    private int maxCount;

    /// <summary>
    /// Starts at 4, so with ads on, the fifth game over is the first to show a video (4, 3, 2, 1,
    /// then 0).
    /// </summary>
    private int currentCount = 4;

    private AdsManager _adsManager;

    void Awake()
    {
        _adsManager = Singleton<AdsManager>.Instance;

        GUIController.OnWindowChanged += OnGameOver;
    }

    void OnDestroy()
    {
        GUIController.OnWindowChanged -= OnGameOver;
    }


    private void OnGameOver(GUIController.WindowType type)
    {
        // Runs for every window change, so with ads off nothing is counted at all.
        if(!IAPManager.NeedShowAds())
        {
            return;
        }

        if (type == GUIController.WindowType.GameOver)
        {
            if (currentCount <= 0)
            {
                _adsManager.ShowSkipableVideo();
                // Random.Range with ints excludes maxCount, so the next count lies in
                // minCount..maxCount-1.
                currentCount = Random.Range(minCount, maxCount);
            }
            else
            {
                --currentCount;
            }
        }
    }
}
