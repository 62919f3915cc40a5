/*
 * Game-over window that shows the latest screenshot and offers one ad-paid revive per run.
 * Pressing revive sets a static flag. The next time the window opens, the button is hidden and the
 * flag is cleared, so the button returns on the game over after that.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Common;
using Scripts.Core;
using System;

public class GameOverRecordMenu : BaseGUIWindow
{
    [SerializeField]
    private Transform m_reviveButton;
    private RawImage m_screenshot;

    /// <summary>
    /// Static, so the flag survives between window instances and between openings.
    /// </summary>
    private static bool m_alreadyUse = false;

    private AdsManager _adsManager;
    private GameManager _gameManger;
    private Screenshooter _screenshooter;

    protected override void Init()
    {
        m_screenshot = GetComponentInChildren<RawImage>();
        _screenshooter = Singleton<Screenshooter>.Instance;
    }

    void Start()
    {
        _gameManger = Singleton<GameManager>.Instance;
        _adsManager = Singleton<AdsManager>.Instance;
    }

    protected override void OnSetVisible(bool enabled)
    {
        if (enabled)
        {
            if (m_screenshot)
            {
                // Takes whatever texture Screenshooter last captured, which is null until a
                // capture has finished.
                m_screenshot.texture = _screenshooter.texture;
            }

            if (m_alreadyUse)
            {
                m_reviveButton.gameObject.SetActive(false);
                m_alreadyUse = false;
            }
            else
            {
                m_reviveButton.gameObject.SetActive(true);
            }
        }
    }

    public void ShowVideoAndRevive()
    {
        Debug.Log("Revive click");
        // Set before the ad is requested, so the button is hidden next time whatever the video's
        // outcome.
        m_alreadyUse = true;

        if (_adsManager == null)
        {
            throw new System.Exception("AdsManager null!");
        }

        if(_gameManger == null)
        {
            throw new System.Exception("GameManger null!");
        }

        // GameManager.Revive is handed to the ad manager as the reward callback rather than called
        // here.
        _adsManager.ShowRewardVideo(_gameManger.Revive);
    }
}
