/*
 * Ad-reward button that is interactable and fully opaque only when a reward video is loaded at the
 * moment it is enabled. When the video's reward callback runs, it grants 25 coins half a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Scripts.Common;
using Scripts.Core;

public class GetMoneyButtonControll : MonoBehaviour {
    
    private AdsManager _adsManger;
    private GameManager _gameManager;

    private CanvasGroup m_canvasGroup;
    private Button m_button;

    private void Awake()
    {
        _adsManger = Singleton<AdsManager>.Instance;
        _gameManager = Singleton<GameManager>.Instance;

        m_canvasGroup = GetComponent<CanvasGroup>();
        m_button = GetComponentInChildren<Button>();
    }

    private void OnEnable()
    {
        // Checked once per enable, so the button does not change if a video loads while it is
        // already shown.
        SwitchEnable(_adsManger.RewardVideoLoaded());
    }

    private void SwitchEnable(bool enabled)
    {
        if (enabled)
        {
            m_button.interactable = true;
            m_canvasGroup.alpha = 1.0f;
        }
        else
        {
            m_button.interactable = false;
            // Dims to 30% opacity to show the disabled state.
            m_canvasGroup.alpha = 0.3f;
        }
    }

    public void OnClick()
    {
        _adsManger.ShowRewardVideo(() => StartCoroutine(EarnCoin()));
    }

    IEnumerator EarnCoin()
    {
        // Realtime wait, so the delay still passes even if Time.timeScale is zero; a coroutine
        // needs this object active.
        yield return new WaitForSecondsRealtime(0.5f);
        _gameManager.AddCoin(25);
    }
}
