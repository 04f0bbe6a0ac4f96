// Stand-in for the Supersonic ad network SDK that IronsourceManager calls: no ads are fetched;
// after init a rewarded video and an interstitial are available while the device has a
// connection, and showing one raises the SDK's events at once, in the order the game expects.
using System;
using StandIn;
using UnityEngine;

namespace Supersonic
{
    public class SupersonicError
    {
        private readonly int code;
        private readonly string description;

        public SupersonicError(int code, string description)
        {
            this.code = code;
            this.description = description;
        }

        public int getCode()
        {
            return code;
        }

        public string getDescription()
        {
            return description;
        }
    }

    /// <summary>The placement that a rewarded video was shown for.</summary>
    public class SupersonicPlacement
    {
        public readonly string placementName;

        public SupersonicPlacement(string placementName)
        {
            this.placementName = placementName;
        }
    }

    public static class SupersonicEvents
    {
        public static event Action onRewardedVideoInitSuccessEvent;
        public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
        public static event Action onRewardedVideoAdOpenedEvent;
        public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
        public static event Action onRewardedVideoAdClosedEvent;
        public static event Action<bool> onVideoAvailabilityChangedEvent;
        public static event Action onVideoStartEvent;
        public static event Action onVideoEndEvent;

        public static event Action onInterstitialInitSuccessEvent;
        public static event Action onInterstitialReadyEvent;
        public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
        public static event Action onInterstitialShowSuccessEvent;
        public static event Action<SupersonicError> onInterstitialShowFailedEvent;
        public static event Action onInterstitialClickEvent;
        public static event Action onInterstitialOpenEvent;
        public static event Action onInterstitialCloseEvent;

        /// <summary>
        /// A new start of the game begins with no listeners; those of an earlier start's ad manager
        /// are gone with it, as they are when the app process ends.
        /// </summary>
        internal static void Clear()
        {
            onRewardedVideoInitSuccessEvent = null;
            onRewardedVideoInitFailEvent = null;
            onRewardedVideoAdOpenedEvent = null;
            onRewardedVideoAdRewardedEvent = null;
            onRewardedVideoAdClosedEvent = null;
            onVideoAvailabilityChangedEvent = null;
            onVideoStartEvent = null;
            onVideoEndEvent = null;
            onInterstitialInitSuccessEvent = null;
            onInterstitialReadyEvent = null;
            onInterstitialLoadFailedEvent = null;
            onInterstitialShowSuccessEvent = null;
            onInterstitialShowFailedEvent = null;
            onInterstitialClickEvent = null;
            onInterstitialOpenEvent = null;
            onInterstitialCloseEvent = null;
        }

        // Events can only be raised from their own class, so Agent goes through these.
        internal static void RewardedVideoInitSuccess() { onRewardedVideoInitSuccessEvent?.Invoke(); }
        internal static void VideoAvailabilityChanged(bool available) { onVideoAvailabilityChangedEvent?.Invoke(available); }
        internal static void RewardedVideoShown(SupersonicPlacement placement)
        {
            onRewardedVideoAdOpenedEvent?.Invoke();
            onVideoStartEvent?.Invoke();
            onVideoEndEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(placement);
            onRewardedVideoAdClosedEvent?.Invoke();
        }
        internal static void InterstitialInitSuccess() { onInterstitialInitSuccessEvent?.Invoke(); }
        internal static void InterstitialReady() { onInterstitialReadyEvent?.Invoke(); }
        internal static void InterstitialLoadFailed(SupersonicError error) { onInterstitialLoadFailedEvent?.Invoke(error); }
        internal static void InterstitialShown()
        {
            onInterstitialOpenEvent?.Invoke();
            onInterstitialShowSuccessEvent?.Invoke();
            onInterstitialCloseEvent?.Invoke();
        }
        internal static void InterstitialShowFailed(SupersonicError error) { onInterstitialShowFailedEvent?.Invoke(error); }
    }

    public static class Agent
    {
        private static bool videoInitialized;
        private static bool interstitialInitialized;
        private static bool interstitialLoaded;
        private static bool lastVideoAvailable;

        private static bool Online
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        /// <summary>Each start of the game begins a fresh agent.</summary>
        public static void start()
        {
            SupersonicEvents.Clear();
            videoInitialized = false;
            interstitialInitialized = false;
            interstitialLoaded = false;
            lastVideoAvailable = false;
            // Removed first so that a second start does not subscribe twice.
            EngineHost.ReachabilityChanged -= UpdateVideoAvailability;
            EngineHost.ReachabilityChanged += UpdateVideoAvailability;
        }

        public static string getAdvertiserId()
        {
            // A fixed text in this stub, where the real SDK gives the device's advertising ID.
            return "stand-in-advertiser";
        }

        public static void initRewardedVideo(string appKey, string userId)
        {
            videoInitialized = true;
            SupersonicEvents.RewardedVideoInitSuccess();
            UpdateVideoAvailability();
        }

        public static void initInterstitial(string appKey, string userId)
        {
            interstitialInitialized = true;
            SupersonicEvents.InterstitialInitSuccess();
        }

        public static bool isRewardedVideoAvailable()
        {
            return videoInitialized && Online;
        }

        /// <summary>Raises the availability event only when availability really changed.</summary>
        private static void UpdateVideoAvailability()
        {
            bool available = isRewardedVideoAvailable();
            if (available != lastVideoAvailable)
            {
                lastVideoAvailable = available;
                SupersonicEvents.VideoAvailabilityChanged(available);
            }
        }

        public static void showRewardedVideo()
        {
            showRewardedVideo("DefaultRewardedVideo");
        }

        public static void showRewardedVideo(string placementName)
        {
            if (!isRewardedVideoAvailable())
            {
                Debug.Log("[ads] no rewarded video available");
                return;
            }
            Debug.Log("[ads] rewarded video shown: " + placementName);
            SupersonicEvents.RewardedVideoShown(new SupersonicPlacement(placementName));
        }

        public static void loadInterstitial()
        {
            if (interstitialInitialized && Online)
            {
                interstitialLoaded = true;
                SupersonicEvents.InterstitialReady();
            }
            else
            {
                SupersonicEvents.InterstitialLoadFailed(new SupersonicError(520, "No internet connection"));
            }
        }

        public static bool isInterstitialReady()
        {
            return interstitialLoaded && Online;
        }

        public static void showInterstitial()
        {
            showInterstitial("DefaultInterstitial");
        }

        public static void showInterstitial(string placementName)
        {
            if (!isInterstitialReady())
            {
                SupersonicEvents.InterstitialShowFailed(new SupersonicError(509, "No ads to show"));
                return;
            }
            // A shown interstitial is used up; the next one must be loaded.
            interstitialLoaded = false;
            Debug.Log("[ads] interstitial shown: " + placementName);
            SupersonicEvents.InterstitialShown();
        }

        /// <summary>
        /// Empty in this stub, where the real SDK passes the app's pause on to its native side.
        /// </summary>
        public static void onPause()
        {
        }

        /// <summary>
        /// Empty in this stub, where the real SDK passes the app's resume on to its native side.
        /// </summary>
        public static void onResume()
        {
        }

        /// <summary>
        /// Empty in this stub, where the real SDK logs a check of its integration.
        /// </summary>
        public static void validateIntegration()
        {
        }
    }
}
