// Stand-in for the Fancy.Mob ad SDK: no ad network here. After Init every ad is available, showing
// one logs it, a rewarded video completes at once with success, and the server config request
// yields one frame and answers an empty ConfigResponse.
using System;
using System.Collections;
using UnityEngine;

namespace Fancy.Mob
{
    public static class FancyMob
    {
        static bool ready;
        public static void Init(Action onInitialized)
        {
            ready = true;
            onInitialized();
        }
        public static bool IsAdsServiceEnabled() => ready;
        public static bool IsAnalyticsEnabled() => ready;
        public static bool IsRewardedVdieoAdAvailable(int placement) => ready;
        public static bool IsInterstitialAdAvailable() => ready;
        public static bool IsFullscreenVideoAdAvailable() => ready;
        public static bool IsBannerAdAvailable() => ready;
        public static bool IsSplashAdAvailable() => ready;
        public static void ShowRewardedVideoAd(int placement, Action<bool> onComplete)
        {
            Debug.Log("[ad] rewarded video " + placement);
            onComplete(true);
        }
        public static void ShowInterstitialAd() { Debug.Log("[ad] interstitial"); }
        public static void ShowFullscreenVideoAd() { Debug.Log("[ad] fullscreen video"); }
        public static void ShowBannerAd(bool alignBottom) { Debug.Log("[ad] banner shown, bottom " + alignBottom); }
        public static void HideBannerAd() { Debug.Log("[ad] banner hidden"); }
        public static void ShowSplashAd() { Debug.Log("[ad] splash"); }
        public static void TrackCustomEvent(string name) { Debug.Log("[analytics] " + name); }
    }
}

namespace Fancy.Mob.Internal.Ads
{
    public class ConfigResponse { }

    public static class AdsServerConfig
    {
        public static IEnumerator CheckServerConfig(Action<ConfigResponse> onResponse)
        {
            yield return null;
            onResponse(new ConfigResponse());
        }
    }
}
