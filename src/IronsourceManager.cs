/*
 * Wraps the Supersonic ad SDK as one persistent instance that loads, shows and tracks rewarded
 * videos and interstitials. Awake starts the SDK and reads whether interstitials are enabled, and
 * Start initialises both ad types with the same app key and queues the first interstitial.
 * OnEnable and OnDisable attach and detach the SDK event handlers as a matched set. Before an ad
 * is shown, the mixer's music and sound volumes are muted; the close handlers restore them from
 * the player's "music" and "sound" preferences. For rewarded videos, a flag set by the reward
 * event is reported to the caller's callback when the video closes. The GameCount and MenuCount
 * counters are kept here for callers that pace ads, as GetResults does with GameCount.
 */
using Supersonic;
using System;
using UnityEngine;

public class IronsourceManager : MonoBehaviour
{
    private string uniqueUserId;
    /// <summary>
    /// Reset to false whenever a video is requested and set to true by the reward event, so the
    /// close callback reports true only if the reward arrived before the close.
    /// </summary>
    [SerializeField] bool rewarded;
    /// <summary>
    /// Kept current by the SDK's availability event; it starts false, so until that event fires,
    /// show requests report false at once.
    /// </summary>
    bool rewardedVideoAvailable;

    private string appKey = "YOUR_IRONSOURCE_APP_KEY";

    public bool interstitialAd;

    public int GameCount;
    public int MenuCount;
    private static IronsourceManager instance;
    /// <summary>
    /// Caller's callback for the rewarded video currently shown; the close event invokes it.
    /// </summary>
    private Action<bool> showRewardVideoResult;

    public static IronsourceManager Instance
    {
        get
        {
            return instance;
        }
    }


    void Awake()
    {
        if (instance == null)
        {
            // Interstitials are on by default (stored value 1); any other stored value turns them
            // off.
            interstitialAd = Protection.ProtectedPlayerPrefs.GetInt("interstitialAd", 1) == 1 ? true : false;


            Supersonic.Agent.start();
            instance = this;
            // The instance persists across scene loads, so counters and event subscriptions
            // outlive the scene.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }

    }
    private void Start()
    {
        Supersonic.Agent.initRewardedVideo(appKey, Supersonic.Agent.getAdvertiserId());

        // The same app key and advertiser ID serve both ad types; the first interstitial is
        // requested right away so one can be ready by the first results screen.
        Supersonic.Agent.initInterstitial(appKey, Supersonic.Agent.getAdvertiserId());
        Debug.Log("Interstitial load Started");
        Supersonic.Agent.loadInterstitial();
        Supersonic.Agent.validateIntegration();
    }
    /// <summary>
    /// Tells the SDK when the app goes to the background or returns.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Supersonic.Agent.onPause();
        }
        else
        {
            Supersonic.Agent.onResume();
        }
    }
    #region RewardedVideo

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable; a handler added in one place
    /// must also be removed in the other, or a disabled object keeps receiving SDK events.
    /// </summary>
    void OnEnable()
    {
        //Rewarded Video Events

        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;

        //Interstitial Events

        SupersonicEvents.onInterstitialInitSuccessEvent += InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialReadyEvent += InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent += InterstitialLoadFailedEvent;
        SupersonicEvents.onInterstitialShowSuccessEvent += InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent += InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent += InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent += InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent += InterstitialAdClosedEvent;
      
    }
    void OnDisable()
    {

        //Rewarded Video Events

        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= VideoEndEvent;

        //Interstitial Events

        SupersonicEvents.onInterstitialInitSuccessEvent -= InterstitialInitSuccessEvent;
        SupersonicEvents.onInterstitialReadyEvent -= InterstitialReadyEvent;
        SupersonicEvents.onInterstitialLoadFailedEvent -= InterstitialLoadFailedEvent;
        SupersonicEvents.onInterstitialShowSuccessEvent -= InterstitialShowSuccessEvent;
        SupersonicEvents.onInterstitialShowFailedEvent -= InterstitialShowFailEvent;
        SupersonicEvents.onInterstitialClickEvent -= InterstitialAdClickedEvent;
        SupersonicEvents.onInterstitialOpenEvent -= InterstitialAdOpenedEvent;
        SupersonicEvents.onInterstitialCloseEvent -= InterstitialAdClosedEvent;
    }
    //Rewarded  Video Events
    private void RewardedVideoInitSuccessEvent()
    {
        Logger.Log("Init rewarded video OK ");
    }
    private void RewardedVideoInitFailEvent(SupersonicError error)
    {
        Logger.Log("Init rewarded video error ");
    }
    private void RewardedVideoAdOpenedEvent()
    {

    }
    private void RewardedVideoAdClosedEvent()
    {
        // No callback is invoked when none was passed to ShowRewardedVideo.
        if (showRewardVideoResult != null)
        {
            showRewardVideoResult(rewarded);
        }

        // Volume restore: a preference of 1 (the default) sets 0 dB, anything else −80 dB, which
        // undoes the mute applied before the video.
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
        }
        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
        }
    }

    private void VideoAvailabilityChangedEvent(bool available)
    {
        rewardedVideoAvailable = available;
    }
    private void VideoStartEvent()
    {
    }
    private void VideoEndEvent()
    {
    }

    private void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
        rewarded = true;
    }


    /// <summary>
    /// When no video is available, nothing is shown or muted, and the callback, if given, gets
    /// false immediately.
    /// </summary>
    public void ShowRewardedVideo(Action<bool> result = null)
    {
        rewarded = false;
        if (rewardedVideoAvailable)
        {
            // Muted only for a video that is shown; its close event restores the volumes.
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
            showRewardVideoResult = result;
            Supersonic.Agent.showRewardedVideo();
        }
        else if (result != null)
        {
            result(false);
        }
    }
    /// <summary>
    /// Same as the overload above, but passes a placement name to the SDK.
    /// </summary>
    public void ShowRewardedVideo(string placement, Action<bool> result = null)
    {
        rewarded = false;
        if (rewardedVideoAvailable)
        {
            // Muted only for a video that is shown; its close event restores the volumes.
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
            showRewardVideoResult = result;
            Supersonic.Agent.showRewardedVideo(placement);
        }
        else if (result != null)
        {
            result(false);
        }
    }

    #endregion

    #region Interstitial
    //Interstitial Events
    private void InterstitialInitSuccessEvent()
    {
        Logger.Log("InterstitialInitSuccessEvent");
    }
    private void InterstitialLoadFailedEvent(SupersonicError error)
    {
        Logger.Log("InterstitialLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }
    private void InterstitialShowSuccessEvent()
    {
        Logger.Log("InterstitialShowSuccessEvent");
    }
    private void InterstitialShowFailEvent(SupersonicError error)
    {
        Logger.Log("InterstitialShowFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
        // No close event follows a failed show, so the close handler restores the volumes muted
        // for it and requests the next interstitial.
        InterstitialAdClosedEvent();
    }
    private void ISAvailability(bool available)
    {
    }
    private void InterstitialAdClickedEvent()
    {
        Logger.Log("InterstitialAdClickedEvent");
    }
    /// <summary>
    /// Each closed interstitial requests the next one, so a new ad can load before the next results
    /// screen.
    /// </summary>
    private void InterstitialAdClosedEvent()
    {
        Logger.Log("InterstitialAdClosedEvent");

        Supersonic.Agent.loadInterstitial();
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
        }
        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
        }
    }
    private void InterstitialInitFailEvent()
    {
        Logger.Log("InterstitialInitFailEvent");
        Supersonic.Agent.loadInterstitial();
    }
    private void InterstitialReadyEvent()
    {
    }
    private void InterstitialAdOpenedEvent()
    {
        Logger.Log("InterstitialAdOpenedEvent");
    }
    /// <summary>
    /// Does nothing when interstitials are turned off; otherwise it mutes only for an interstitial
    /// that is shown, and its close event restores the volumes.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitialAd)
        {
            if (Supersonic.Agent.isInterstitialReady())
            {
                GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
                GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
                Debug.Log("Interstitial ready");
                Supersonic.Agent.showInterstitial();
            }
            else
            {
                Debug.Log("Interstitial NOT ready");
                Supersonic.Agent.loadInterstitial();
            }
        }
    }
    /// <summary>
    /// Same as ShowInterstitial(), but passes a placement name; GetResults calls this overload.
    /// </summary>
    public void ShowInterstitial(string placement)
    {
        if (interstitialAd)
        {
            if (Supersonic.Agent.isInterstitialReady())
            {
                GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
                GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
                Debug.Log("Interstitial ready");
                Supersonic.Agent.showInterstitial(placement);
            }
            else
            {
                Debug.Log("Interstitial NOT ready");
                Supersonic.Agent.loadInterstitial();
            }
        }
    }
    #endregion


}
