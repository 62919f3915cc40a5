/*
 * Drives the game's screens: each WindowType value indexes one window, and SwitchWindow fades out
 * the current window before fading in the next, raising OnWindowChanged right away. Button
 * handlers play the click sound and then switch windows, call into the game manager, start
 * purchases or change the volume. Awake subscribes the gameplay switches to the static
 * OnChangeToGameplay and revive events and opens the Start window. Start then creates the purchase
 * manager, so the handlers rely on Start having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Scripts.Common;
using Scripts.Sound;
using Scripts.Core;
using UnityEngine.UI;

public class GUIController : Singleton<GUIController>
{
    public delegate void WindowChangedEvent(WindowType type);

    public enum WindowType
    {
        None = 0,
        Start,
        Shop,
        Gacha,
        Gameplay,
        GameOver,
        GameOverRecord,
        LeaderBoard
    }

    [Serializable]
    public class WindowEntity
    {
        [HideInInspector]
        public string name;
        public BaseGUIWindow window;
    }

    [SerializeField]
    public WindowEntity[] m_windows = new WindowEntity[Enum.GetNames(typeof(WindowType)).Length];
    [SerializeField]
    private Image iapTest;
    [SerializeField]
    private Button noAdsButton;

    /// <summary>
    /// None only until the first switch, which is why that switch fades in without fading anything
    /// out.
    /// </summary>
    public WindowType m_currentWindowType = WindowType.None;

    public static event WindowChangedEvent OnWindowChanged;
    public static void WindowChanged(WindowType type)
    {
        OnWindowChanged?.Invoke(type);
    }

    [SerializeField]
    private float fadeSpeed;

    private Coroutine muteCoroutine;

    public void OnValidate()
    {
        for (int i = 0; i < m_windows.Length; i++)
        {
            m_windows[i].name = ((WindowType)i).ToString();
        }
    }

    private BackgroundSoundController backgroundSoundController;

    private GameManager gameManager;

    private IAPManager iapManager;

    private Screenshooter screenshooter;

    private bool noAdsClicked;

    public delegate void ChangeToGameplayEvent();
    public static event ChangeToGameplayEvent OnChangeToGameplay;
    public static void TriggerChangeToGameplay()
    {
        OnChangeToGameplay?.Invoke();
    }

    static Action fx;
    public void Awake()
    {
        // Turns off Unity's default logger, so Debug.Log calls, such as those in GachaMenu, print
        // nothing.
        Debug.logger.logEnabled = false;
        backgroundSoundController = BackgroundSoundController.Instance;
        screenshooter = Screenshooter.Instance;
        OnChangeToGameplay += SwitchToGameplay;
        EventsManager.OnRevive += SwitchToGameplayOnRevive;

        SwitchWindow(WindowType.Start);
    }

    private void Start()
    {
        gameManager = GameManager.Instance;
        iapManager = new IAPManager(gameManager);
    }

    public void SwitchWindow(WindowType type)
    {
        WindowEntity targetWindow = m_windows[(int)type];
        if (m_currentWindowType == WindowType.None)
        {
            WindowChanged(type);
            StartCoroutine(FadeTo(targetWindow, true));
        }
        else
        {
            WindowEntity currentWindow = m_windows[(int)m_currentWindowType];
            WindowChanged(type);
            // The new window fades in only after the old one has fully faded out.
            // m_currentWindowType changes at once, so a second call during the fade treats the new
            // window as current.
            StartCoroutine(FadeTo(currentWindow, false, () => { StartCoroutine(FadeTo(targetWindow, true)); }));
        }

        // Leaving Gameplay for any other window restores the menu background sound;
        // SwitchToGameplay sets it back with ChangeBG(false).
        if (m_currentWindowType == GUIController.WindowType.Gameplay && type != WindowType.Gameplay)
        {
            backgroundSoundController.ChangeBG(true);
        }

        m_currentWindowType = type;
    }

    private IEnumerator FadeTo(WindowEntity windowEntity, bool setActive, Action onComplete = null)
    {
        float startAlpha = setActive ? 0 : 1;
        float targetAlpha = setActive ? 1 : 0;
        float progress = 0;

        CanvasGroup canvasGroup = windowEntity.window.canvasGroup;

        // A window being shown is activated before its alpha rises, and one being hidden is
        // deactivated only after reaching 0, so both fades stay visible.
        if (setActive)
        {
            windowEntity.window.Switch(setActive);
        }

        while (progress <= 1)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, progress);
            // Unscaled time keeps fades running when the time scale is 0. With fadeSpeed 2,
            // progress reaches 1 after about 0.5 s.
            progress += Time.unscaledDeltaTime * fadeSpeed;
            yield return null;
        }
        // The loop exits with progress just over 1 after drawing a value short of the target, so
        // alpha is snapped to the target.
        canvasGroup.alpha = targetAlpha;
        if (!setActive)
        {
            windowEntity.window.Switch(setActive);
        }

        onComplete?.Invoke();
    }

    public void OnHomeClick()
    {
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Start);
        gameManager.OnHomeClick();
    }

    public void OnRestartClick()
    {
        gameManager.Restart();
    }

    public void SwitchToStart()
    {
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Start);
    }

    public void SwitchToGameplay()
    {
        backgroundSoundController.ChangeBG(false);
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Gameplay);
        gameManager.StartGame();
    }

    public void SwitchToGameplayOnRevive()
    {
        backgroundSoundController.ChangeBG(false);
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Gameplay);
    }


    public void SwitchToShop()
    {
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Shop);
    }

    public void SwitchGacha()
    {
        SoundManager.Play("UIClick");
        SwitchWindow(WindowType.Gacha);
    }

    public void SwitchGameOver()
    {
        SwitchWindow(WindowType.GameOver);
    }

    public void SwitchGameOverRecord()
    {
        SwitchWindow(WindowType.GameOverRecord);
    }

    public void NoAdsClick()
    {
        // Blocks repeat purchases until SetNoAdsBtnActive(true) re-arms the button; hiding the
        // button blocks clicks too.
        if (noAdsClicked)
            return;
        noAdsClicked = true;

        SoundManager.Play("UIClick");
        iapManager.PurchaseNoAds();
    }

    public void RestorIAPClick()
    {
        SoundManager.Play("UIClick");
        iapManager.RestoreNoAds();
    }

    public void SetNoAdsBtnActive(bool active)
    {
        noAdsButton.gameObject.SetActive(active);
        noAdsClicked = !active;
    }

    public void LederboardClick()
    {
        SoundManager.Play("UIClick");
        SocialHelper.Instance.ShowLeaderBoard();
    }

    public void ApplicationPageClick()
    {
        SoundManager.Play("UIClick");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.IxteZo.FallingTomas");
    }

    /// <summary>
    /// true fades the volume from its current value up to 1, and false, the default, cuts it to 0
    /// at once. Any running fade is stopped first so two fades never fight over the volume.
    /// </summary>
    public void MuteClick(bool value = false)
    {
        if(muteCoroutine != null)
        {
            StopCoroutine(muteCoroutine);
        }
        float currentValue = AudioListener.volume;
        if(value)
        {
            muteCoroutine = StartCoroutine(Mute(currentValue, 1f));
            SoundManager.Play("UIClick");
        } else
        {
            AudioListener.volume = 0f;
        }
    }

    public void ShareClick()
    {
        screenshooter.Share();
        // Each share grants 10 coins immediately after Share is called, not after the share
        // completes.
        gameManager.AddCoin(10);
    }

    /// <summary>
    /// Lerp clamps at 1, so the loop ends after 2 s, in unscaled time as the window fades. For
    /// example, 1 s in, a fade from 0 sits at 0.5.
    /// </summary>
    private IEnumerator Mute(float current, float target)
    {
        float time = Time.unscaledTime;
        while (target != AudioListener.volume)
        {
            AudioListener.volume = Mathf.Lerp(current, target, (Time.unscaledTime - time) * 0.5f);
            yield return null;
        }
    }

    public void InApComplete()
    {
        Debug.Log("InAp Success");
    }

    public void InApFailed()
    {
        Debug.Log("InAp Failed");
    }

    public void ResetAllData()
    {
        gameManager.ResetAllData();
    }
}
