/*
 * Wraps the FancyMob ad SDK for the game. Awake registers the singleton and starts SDK setup; the
 * setup callback first requests the server ad config, then shows the splash ad if the ads service
 * is enabled. Each UI_ method checks that its ad type, or analytics, is available before calling
 * the SDK, and otherwise only logs. GameShowReward stores a Messenger event name in event_reward
 * and plays a rewarded video, and the completion callback broadcasts that stored name only on
 * success. Only one name is held at a time, so a second call before completion replaces the first.
 */
using UnityEngine;
using Fancy.Mob;
using Fancy.Mob.Internal.Ads;


public class AdsManager : MonoBehaviour {

    public static AdsManager Instance { get; set; }

    /// <summary>
    /// 游戏触发的激励广告
    /// </summary>
    private string event_reward;

    public void GameShowReward(string event_str){
        // This must be set before the video starts, because OnRewardedVideoComplete reads the
        // field, not this argument.
        this.event_reward=event_str;
        UI_ShowRewardedVideo();
    }

    // UI按钮点击相关代码
    
    /// <summary>
    /// 激励视频
    /// </summary>
    public void UI_ShowRewardedVideo() {
        // 在播放广告之前先检查广告是否可用来避免未知错误
        if (FancyMob.IsRewardedVdieoAdAvailable(0)) {
            // Ad slot 0 is passed to both the availability check and the show call, and the
            // callback receives whether the reward was earned.
            FancyMob.ShowRewardedVideoAd(0, OnRewardedVideoComplete);
        } else {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 插屏广告
    /// </summary>
    public void UI_ShowIntersitial() {
        if (FancyMob.IsInterstitialAdAvailable()) { // 同样先检查广告是否可用
            FancyMob.ShowInterstitialAd();
        } else {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 全屏视频广告
    /// </summary>
    public void UI_ShowFullscreenVideo() {
        if (FancyMob.IsFullscreenVideoAdAvailable()) { 
            FancyMob.ShowFullscreenVideoAd();
        } else {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 显示横幅广告
    /// </summary>
    public void UI_ShowBanner() {
        if (FancyMob.IsBannerAdAvailable()) {
            FancyMob.ShowBannerAd(alignBottom: true);
        } else {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 隐藏横幅广告
    /// </summary>
    public void UI_HideBanner() {
        // Hiding is also gated on availability, so if the banner stops reporting as available,
        // this call only logs.
        if (FancyMob.IsBannerAdAvailable()) {
            FancyMob.HideBannerAd();
        } else {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 显示开屏广告
    /// </summary>
    public void UI_ShowSplash() {
        if (FancyMob.IsSplashAdAvailable()) {
            FancyMob.ShowSplashAd();
        } else {
            Debug.Log("广告不可用");
        }
    }

    // ! 用于发送统计事件
    public void UI_SendTestEvent() {
        if (FancyMob.IsAnalyticsEnabled()) {
            FancyMob.TrackCustomEvent("test_event");
        } else {
            Debug.Log("统计不可用");
        }
    }

    /// <summary>
    /// 激励广告完成回调
    /// </summary>
    /// <param name="success"></param>
    private void OnRewardedVideoComplete(bool success) {
        Debug.Log($"[激励]广告完成，领取奖励结果: {success}");
        // Broadcast only when the video was watched; when no ad is available nothing is sent either,
        // so callers get no event.
        if (success)
            Messenger.Broadcast(event_reward);

    }

    private void CheckServerConfig() {
        StartCoroutine(AdsServerConfig.CheckServerConfig(OnServerConfigResponse));
    }

    private void OnServerConfigResponse(ConfigResponse response) {
        if (response != null) {
            var responseText = JsonUtility.ToJson(response);
        }
    }

    private void OnFancyMobInitialized () {
        // 由于 Ads 初始化时要使用后台返回的广告配置, 所以服务器配置先执行
        CheckServerConfig();

        // CheckServerConfig has only started its coroutine at this point, so the config response
        // may not have arrived yet.
        if (!FancyMob.IsAdsServiceEnabled()) {
            Debug.LogWarning("广告服务未开启");
            return;
        }

        // * --------
        // 可以在这里执行启动页展示广告, 也可以放到闪屏页
        // ! 但要注意要在配置返回时才能保证取到数据
        // * --------
        UI_ShowSplash();
    }

    void Awake() {
        // Instance is overwritten on each Awake, so the last AdsManager to wake is the one
        // reachable through it.
        Instance = this;
        // 初始化
        FancyMob.Init(OnFancyMobInitialized);
    }
}
