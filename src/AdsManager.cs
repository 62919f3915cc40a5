/*
 * Wires the ad SDK to the game: Start initializes banner, rewarded and skippable video, registers
 * this object as listener for all three and shows the bottom banner unless no-ads was bought. The
 * show methods mute the AudioListener and remember its volume. The SDK listener methods only set
 * flags, and Update acts on them in a later frame, restoring the volume and, for a rewarded video
 * watched to its end, invoking the caller's reward action.
 */
using System;
using UnityEngine;
using AppodealAds.Unity.Common;
using Scripts.Common;
using Scripts.Core;

public class AdsManager : Singleton<AdsManager>, IBannerAdListener, IRewardedVideoAdListener, ISkippableVideoAdListener
{
    string appKey = string.Empty;

    /// <summary>
    /// Holds the reward action while a rewarded video is open; while it is non-null,
    /// ShowRewardVideo refuses to start another video, and Update clears it after the close.
    /// </summary>
    private Action m_rewardedVideoCallback;

    /// <summary>
    /// Set by onRewardedVideoClosed and consumed, then reset, by Update.
    /// </summary>
    private bool m_needInvokeCallback;
    private bool m_rewardedVideoFinished;
    private GUIController guiController;

    /// <summary>
    /// Volume from before the last video was shown; both video kinds share it, so Update writes
    /// back whichever value was saved last.
    /// </summary>
    private float m_noMuteVolume;

    private bool m_needReturnVolume;

    void Start()
    {
        appKey = "YOUR_APPODEAL_APP_KEY";
        AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
        AppodealAds.Unity.Api.Appodeal.confirm(AppodealAds.Unity.Api.Appodeal.SKIPPABLE_VIDEO);
        AppodealAds.Unity.Api.Appodeal.initialize(appKey, AppodealAds.Unity.Api.Appodeal.BANNER | AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO | AppodealAds.Unity.Api.Appodeal.SKIPPABLE_VIDEO);
        AppodealAds.Unity.Api.Appodeal.setRewardedVideoCallbacks(this);
        AppodealAds.Unity.Api.Appodeal.setBannerCallbacks(this);
        AppodealAds.Unity.Api.Appodeal.setSkippableVideoCallbacks(this);
        guiController = GUIController.Instance;
        // The banner is shown only here; OffBaner is the way to hide it later.
        if (!GameManager.Instance.IsNoAdsPurchased())
        {
            AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM);
        }
    }

    public bool ShowRewardVideo(Action callback)
    {
        // As with skippable videos, nothing is shown or muted without a loaded video, whose close
        // would bring the sound back and free the callback.
        if (m_rewardedVideoCallback == null && RewardVideoLoaded())
        {
            m_rewardedVideoCallback = callback;
            AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
            m_noMuteVolume = AudioListener.volume;
            AudioListener.volume = 0f;
            return true;
        }
        return false;
    }

    public void ShowSkipableVideo()
    {
        if (AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.SKIPPABLE_VIDEO))
        {
            AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.SKIPPABLE_VIDEO);
            m_noMuteVolume = AudioListener.volume;
            AudioListener.volume = 0f;
        }
    }

    private void Update()
    {
        if(m_needInvokeCallback)
        {
            // Only a video watched to its end earns the reward.
            if (m_rewardedVideoFinished)
            {
                m_rewardedVideoCallback();
            }
            // The volume comes back and all rewarded state resets whether or not the reward was
            // paid, so the next ShowRewardVideo can start.
            AudioListener.volume = m_noMuteVolume;
            m_rewardedVideoCallback = null;
            m_rewardedVideoFinished = false;
            m_needInvokeCallback = false;
        }

        if(m_needReturnVolume)
        {
            AudioListener.volume = m_noMuteVolume;
            m_needReturnVolume = false;
        }
    }

    public bool RewardVideoLoaded()
    {
        return AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
    }

    public void onRewardedVideoLoaded()
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShown()
    {
    }

    /// <summary>
    /// The reward of a finished video is granted on close, not on finish, so it arrives once the
    /// player is back in the game.
    /// </summary>
    public void onRewardedVideoClosed()
    {
        m_needInvokeCallback = true;
    }

    /// <summary>
    /// amount and name are not used; finishing only marks the reward as earned and fires the finish
    /// event, and payment waits for Update after the close.
    /// </summary>
    public void onRewardedVideoFinished(int amount, string name)
    {
        m_rewardedVideoFinished = true;
        EventsManager.RewardVideoFinish();
    }

    public void onBannerLoaded()
    {
    }

    public void OffBaner()
    {
        AppodealAds.Unity.Api.Appodeal.hide(AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM);
    }

    public void onBannerFailedToLoad()
    {
    }

    public void onBannerShown()
    {
    }

    public void onBannerClicked()
    {
    }

    public void onSkippableVideoLoaded()
    {
    }

    public void onSkippableVideoFailedToLoad()
    {
    }

    public void onSkippableVideoShown()
    {
    }

    public void onSkippableVideoFinished()
    {
    }

    /// <summary>
    /// Skippable videos carry no reward, so a close only asks Update to restore the volume.
    /// </summary>
    public void onSkippableVideoClosed()
    {
        m_needReturnVolume = true;
    }
}
