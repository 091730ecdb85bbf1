/*
 * Drives the game end to end through text commands given to Player.Command, such as "click",
 * "drag", "key" and "wait", and checks the results in PlayerPrefs, the FairyGUI stage and the
 * manager singletons. Start clears the static state a previous run leaves behind, seeds Unity's
 * random generator and captures console output, so each test begins alike and can search what
 * Debug.Log printed. Restart writes prefs, saves them and starts again without a new player, as a
 * second launch would. The scene, prefs and console are process-wide statics, so parallel test
 * runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the player's own commands; each test starts a fresh run of the program.
public class GameTests
{
    /// <summary>
    /// Replaced on each Start, so a test's log holds only output printed since its latest start or
    /// restart.
    /// </summary>
    StringWriter log;

    void Start(bool newPlayer = true)
    {
        // The singletons and the drag flag are static, so they are cleared here; otherwise the new
        // run would find the previous run's instances.
        Player.Reset(newPlayer);
        GameManager.Instance = null;
        InputManager.Instance = null;
        MainPanel.isDragHave = false;
        // A fixed seed makes any random choice in the game repeat the same way in every test.
        UnityEngine.Random.InitState(1);
        // Debug.Log in the stub writes to Console, so this writer collects every logged line for
        // the Contains checks.
        Console.SetOut(log = new StringWriter());
        Player.Start();
        // One second of frames lets Awake, Start and the first updates run before the test acts.
        Run("wait 1");
    }

    // Saves, then starts again with the saved prefs, as a second run of the program would.
    void Restart(params (string key, string value)[] prefs)
    {
        // Values are set before Save so that they are in the file when the next run reads its
        // prefs.
        foreach (var (key, value) in prefs) PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
        // false keeps the saved prefs rather than starting as a new player.
        Start(false);
    }

    static void Run(params string[] commands)
    {
        foreach (var c in commands) Player.Command(c);
    }

    static string Pref(string key) => PlayerPrefs.GetString(key);
    /// <summary>
    /// Looks a control up by name in the first child of the main panel, where the buttons, slot
    /// list and labels are found.
    /// </summary>
    static GObject UI(string name) => MainPanel.Instace.GetChildAt(0).asCom.GetChild(name);
    static string Slot(int i) => Pref(DataEvents.Data_TL_ + i);
    static System.Collections.Generic.IEnumerable<GObject> OnStage() => Enumerable.Range(0, GRoot.inst.numChildren).Select(GRoot.inst.GetChildAt);
    static T Panel<T>() => OnStage().OfType<T>().FirstOrDefault();
    /// <summary>
    /// Takes the last title text among the stage's components, which is where the tests read the
    /// latest tip message.
    /// </summary>
    static string Tip() => OnStage().OfType<GComponent>().Select(c => c.GetChild("title")?.text).LastOrDefault(t => t != null);

    void Battle()
    {
        // Buys two tops into slots 0 and 1 and launches both, 0.7 s apart, then gives them ten
        // seconds to hit the boss.
        Run("click btn_buy", "click btn_buy", "drag Data_TL_0 btn_fire", "wait 0.7", "drag Data_TL_1 btn_fire", "wait 10");
    }

    [Fact]
    public void StartShowsNewPlayerAndSecondStartRestores()
    {
        Start();
        // A new player starts with all twelve slots empty, 1000 gold, 30 diamonds and a buy price
        // of 100.
        Assert.All(Enumerable.Range(0, 12), i => Assert.Equal("0#0", Slot(i)));
        Assert.Equal("1000", UI("btn_gold").text);
        Assert.Equal("30", UI("btn_diamond").text);
        Assert.Equal("100", UI("btn_buy").text);
        Assert.NotNull(InputManager.Instance.boss_game);
        Assert.True(GameManager.Instance.audioSource.isPlaying);
        Assert.Equal(0.4f, GameManager.Instance.audioSource.volume);
        Assert.Contains("tuoluobase===", log.ToString());
        Run("click btn_buy", "wait 3");
        Assert.Equal("1", UI("txt_level").text);
        // After the restart the top bought earlier is still in slot 0 and gold is 1000 less 100;
        // the new boss level 7 also resets the saved boss blood to level 7's total.
        Restart((DataEvents.Data_boss_level, "7"), (DataEvents.Data_diamond, "44"));
        Assert.Equal("1#0", Slot(0));
        Assert.Equal("ui://Res_Common/1", UI("merger_list").asCom.GetChildAt(0).icon);
        Assert.Equal("900", UI("btn_gold").text);
        Assert.Equal("44", UI("btn_diamond").text);
        Assert.Equal(DataManager.OnGetBossTotalBlood(7), PlayerPrefs.GetFloat(DataEvents.Data_boss_blood));
        // A scene bringing a second GameManager keeps the first and its one main panel.
        var first = GameManager.Instance;
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GameManager"));
        Run("wait 1");
        Assert.Same(first, GameManager.Instance);
        Assert.Single(OnStage().OfType<BasePanel>());
    }

    [Fact]
    public void BuyFillsFirstEmptySlotAndRaisesPrice()
    {
        Start();
        Run("click btn_buy", "click btn_buy");
        // The two buys take slots 0 and 1 and cost 100 and 110, leaving 790; the next price, 121,
        // fits a rise of a tenth per buy.
        Assert.Equal("1#0", Slot(0));
        Assert.Equal("1#0", Slot(1));
        Assert.Equal("790", Pref(DataEvents.Data_gold));
        Assert.Equal("121", UI("btn_buy").text);
    }

    [Fact]
    public void BuyRefusedWhenFullOrTooPoor()
    {
        Start();
        // With all twelve slots filled, a buy shows the full tip and takes no gold; with 50 gold,
        // below the price of 100, it does nothing.
        Restart(Enumerable.Range(0, 12).Select(i => (DataEvents.Data_TL_ + i, "1#0")).ToArray());
        Run("click btn_buy");
        Assert.Equal("位置已满", Tip());
        Assert.Equal("1000", Pref(DataEvents.Data_gold));
        Restart(Enumerable.Range(0, 12).Select(i => (DataEvents.Data_TL_ + i, "0#0")).Append((DataEvents.Data_gold, "50")).ToArray());
        Run("click btn_buy");
        Assert.Equal("0#0", Slot(0));
        Assert.Equal("50", Pref(DataEvents.Data_gold));
    }

    [Fact]
    public void MergeRaisesLevelAndCountsTask()
    {
        Start();
        Run("click btn_buy", "click btn_buy", "drag Data_TL_0 Data_TL_1", "wait 1");
        Assert.Equal("0#0", Slot(0));
        // Two level-1 tops merge into one level-2 top in the slot they were dropped on, and the
        // source slot empties.
        Assert.Equal("2#0", Slot(1));
        Assert.Equal(2, DataManager.GetMergeMax());
        Assert.Equal("10#1", Pref(DataEvents.Data_today_task_hc));
        // A move made while the merge animation plays does not change what the merge saves.
        Run("click btn_buy", "click btn_buy", "drag Data_TL_0 Data_TL_2", "drag Data_TL_1 Data_TL_7", "wait 1");
        Assert.Equal("2#0", Slot(2));
        Assert.Equal("2#0", Slot(7));
        Restart(("Data_TL_0", "20#0"), ("Data_TL_1", "20#0"));
        // Two level-20 tops do not merge, and both stay where they were.
        Run("drag Data_TL_0 Data_TL_1", "wait 1");
        Assert.Equal("20#0", Slot(0));
        Assert.Equal("20#0", Slot(1));
    }

    [Fact]
    public void DragMovesSwapsAndIgnoresEmptySlot()
    {
        Start();
        Restart(("Data_TL_0", "1#0"), ("Data_TL_1", "2#0"));
        // Tops of different levels swap places; a top dropped on an empty slot moves there;
        // dragging an empty slot changes nothing.
        Run("drag Data_TL_0 Data_TL_1", "wait 1");
        Assert.Equal("2#0", Slot(0));
        Assert.Equal("1#0", Slot(1));
        Run("drag Data_TL_1 Data_TL_5", "wait 1");
        Assert.Equal("0#0", Slot(1));
        Assert.Equal("1#0", Slot(5));
        Run("drag Data_TL_3 Data_TL_0", "wait 1");
        Assert.Equal("2#0", Slot(0));
        Assert.Equal("0#0", Slot(3));
    }

    [Fact]
    public void SellGivesHalfTheBasePrice()
    {
        Start();
        Restart(("Data_TL_0", "3#0"));
        Run("drag Data_TL_0 btn_del");
        Assert.Equal("0#0", Slot(0));
        // The level-3 top sells for 200, raising gold from 1000 to 1200.
        Assert.Equal("1200", Pref(DataEvents.Data_gold));
    }

    [Fact]
    public void DeployedTopSpinsForItsTimeThenFreesItsPlace()
    {
        Start();
        Run("click btn_buy", "drag Data_TL_0 btn_fire", "wait 1");
        // The second field of a slot turns to 1 while its top is deployed and back to 0 once it
        // has stopped.
        Assert.Equal("1#1", Slot(0));
        Assert.True(UI("merger_list").asCom.GetChildAt(0).asCom.GetChild("fire").visible);
        Assert.Equal(1, InputManager.Instance.fireNumber);
        Run("wait 20");
        Assert.Equal("1#0", Slot(0));
        Assert.Equal(0, InputManager.Instance.fireNumber);
        // Released where the last touch began: nothing spins, so no place is used.
        Run("click btn_fire", "drag Data_TL_0 btn_fire", "wait 1");
        Assert.Equal(0, InputManager.Instance.fireNumber);
    }

    [Fact]
    public void NoMoreThanFiveTopsAtOnce()
    {
        Start();
        Restart(Enumerable.Range(0, 7).Select(i => (DataEvents.Data_TL_ + i, "1#0")).ToArray());
        for (int i = 0; i < 7; i++) Run("drag Data_TL_" + i + " btn_fire", "wait 1");
        // Seven launches are tried, but the count of spinning tops stops at
        // DataManager.FIRE_NUMBER.
        Assert.Equal(DataManager.FIRE_NUMBER, InputManager.Instance.fireNumber);
    }

    [Fact]
    public void HitsPayGoldAndWearDownTheBoss()
    {
        Start();
        Battle();
        Assert.True(int.Parse(Pref(DataEvents.Data_gold)) > 790);
        Assert.True(PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) < DataManager.OnGetBossTotalBlood(1));
        Assert.True(UI("boss_blood").asImage.fillAmount < 1);
        Assert.Contains("[audio] play tlzj", log.ToString());
    }

    [Fact]
    public void BossDeathRaisesLevelPaysDiamondsMarksFifthAndRespawns()
    {
        Start();
        Restart((DataEvents.Data_boss_level, "5"));
        // Set after the restart so the boss has one point of blood and falls in the battle.
        PlayerPrefs.SetFloat(DataEvents.Data_boss_blood, 1);
        Battle();
        Assert.Equal(6, PlayerPrefs.GetInt(DataEvents.Data_boss_level));
        Assert.Equal("1#1", Pref(DataEvents.Data_today_level_ + 5));
        // Killing the boss at level 5 adds 2 diamonds to the starting 30 and marks that level; six
        // seconds later a new boss with more blood appears.
        Assert.Equal(32, DataManager.OnChangeDiamond(0));
        Run("wait 6");
        Assert.NotNull(InputManager.Instance.boss_game);
        Assert.Equal("6", UI("txt_level").text);
        Assert.True(PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) > DataManager.OnGetBossTotalBlood(5));
    }

    [Fact]
    public void BossDiesOnlyBelowZero()
    {
        Start();
        PlayerPrefs.SetFloat(DataEvents.Data_boss_blood, 20);
        // A hit equal to the remaining blood leaves the boss alive at level 1; only the next hit,
        // taking it below zero, raises the level. Level 1 gets no mark, unlike level 5 in the test
        // above.
        MainPanel.Instace.OnUpdataBossBlood(20);
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_boss_level));
        MainPanel.Instace.OnUpdataBossBlood(1);
        Assert.Equal(2, PlayerPrefs.GetInt(DataEvents.Data_boss_level));
        Assert.Equal("", Pref(DataEvents.Data_today_level_ + 1));
    }

    [Fact]
    public void AutoMergeForDiamondsOrAd()
    {
        Start();
        Run("click btn_buy", "click btn_buy", "click btn_auto", "click btn_speed", "wait 3");
        // Auto merge via diamonds costs 20 of the 30, closes its panel and merges the two level-1
        // tops.
        Assert.Equal(10, DataManager.OnChangeDiamond(0));
        Assert.Equal("10", UI("btn_diamond").text);
        Assert.Null(Panel<AutoUI>());
        Assert.True(MainPanel.Instace.isAutoMerge);
        Assert.Contains(Enumerable.Range(0, 2).Select(Slot), s => s.StartsWith("2#"));
        Assert.Contains("[audio] sound mergeClip", log.ToString());
        // Clicking auto while it runs opens no panel; after 60 s it stops, and with only 10
        // diamonds the speed button cannot restart it, while the ad button can, at no diamond
        // cost.
        Run("click btn_auto");
        Assert.Null(Panel<AutoUI>());
        Run("wait 60");
        Assert.False(MainPanel.Instace.isAutoMerge);
        Run("click btn_auto", "click btn_speed", "wait 1");
        Assert.False(MainPanel.Instace.isAutoMerge);
        Assert.Equal(10, DataManager.OnChangeDiamond(0));
        Run("click btn_ads", "wait 1");
        Assert.True(MainPanel.Instace.isAutoMerge);
        Assert.Equal(10, DataManager.OnChangeDiamond(0));
    }

    [Fact]
    public void OfflineIncomeAfterAMinuteAway()
    {
        string ago(int s) => (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - s).ToString();
        Start();
        // Thirty seconds away shows no offline panel; ten minutes away shows it, and taking it
        // pays 10 gold.
        Restart((DataEvents.Data_last_time, ago(30)));
        Assert.Null(Panel<OfflineUI>());
        Restart((DataEvents.Data_last_time, ago(600)));
        Assert.NotNull(Panel<OfflineUI>());
        Run("click btn_get");
        Assert.Equal("1010", Pref(DataEvents.Data_gold));
        Assert.Equal("成功领取", Tip());
        Assert.Null(Panel<OfflineUI>());
        Restart((DataEvents.Data_last_time, ago(20 * 3600)));
        // After twenty hours away, the ad button pays twice 480 on top of the 1010.
        Run("click btn_ads");
        Assert.Equal((1010 + 2 * 480).ToString(), Pref(DataEvents.Data_gold));
    }

    [Fact]
    public void GuideMirrorsButtonUntilItIsClicked()
    {
        Start();
        // Key F opens the guide, whose loader mirrors the buy button with its price; key P moves
        // the mirror onto the button; clicking the real button closes the guide.
        Run("key F");
        var guide = Panel<GuideLayerUI>();
        var mirror = guide.GetChild("guide_load").asLoader;
        Assert.Equal("100", mirror.component.asButton.title);
        Run("key P");
        Assert.Equal(UI("btn_buy").position, mirror.position);
        Run("click btn_buy");
        Assert.Null(Panel<GuideLayerUI>());
        Run("key G");
        Assert.Equal("ui://MainUI/btn", Panel<GuideLayerUI>().GetChild("guide_load").asLoader.url);
    }

    [Fact]
    public void AdsThroughTheStandIn()
    {
        Start();
        bool rewarded = false;
        Messenger.AddListener("reward", () => rewarded = true);
        AdsManager.Instance.GameShowReward("reward");
        AdsManager.Instance.UI_ShowIntersitial();
        AdsManager.Instance.UI_ShowFullscreenVideo();
        AdsManager.Instance.UI_ShowBanner();
        AdsManager.Instance.UI_HideBanner();
        AdsManager.Instance.UI_SendTestEvent();
        Assert.True(rewarded);
        foreach (var line in new[] { "[ad] splash", "[ad] interstitial", "[ad] fullscreen video", "[ad] banner shown", "[ad] banner hidden", "[analytics] test_event" })
            Assert.Contains(line, log.ToString());
    }

    [Fact]
    public void AudioPausesAndResumes()
    {
        Start();
        var audio = GameManager.Instance.audioSourceManager;
        // A volume of 70 becomes 0.7 on the music source; pausing also sets the stage's sound
        // volume to 0, and resuming sets it to 0.3.
        audio.ChangeVolume(70);
        Assert.Equal(0.7f, GameManager.Instance.audioSource.volume);
        audio.StopAudio();
        Assert.False(GameManager.Instance.audioSource.isPlaying);
        Assert.Equal(0, Stage.inst.soundVolume);
        audio.PlayAudio();
        Assert.True(GameManager.Instance.audioSource.isPlaying);
        Assert.Equal(0.3f, Stage.inst.soundVolume);
    }

    [Fact]
    public void AbsentPanelsAreLoggedAndMainStays()
    {
        Start();
        // The shop, settings and rank buttons only log that their panel is absent, and no panel
        // beyond the main one appears.
        Run("click btn_shop", "click btn_set", "click btn_rank", "click btn_gold", "click btn_diamond");
        foreach (var panel in new[] { "ShopUI", "SetUI", "RankUI" })
            Assert.Contains("面板不在本项目中: " + panel, log.ToString());
        Assert.Single(OnStage().OfType<BasePanel>());
    }

    [Fact]
    public void Rules()
    {
        Start();
        // Two recorded buys raise the price for 1001 from 100 to 121, as in the buy test.
        Assert.Equal(100, (int)DataManager.OnGetTuoLuoBuyGold(1001));
        DataManager.OnUpdateTuoLuoBuyNumber(1001);
        DataManager.OnUpdateTuoLuoBuyNumber(1001);
        Assert.Equal(121, (int)DataManager.OnGetTuoLuoBuyGold(1001));
        Assert.Equal("1005", DataManager.OnChangeGold(5));
        Assert.Equal(25, DataManager.OnChangeDiamond(-5));
        Assert.Equal("9999", MathChange.OnChangeGlodNumber("9999"));
        // Values of 10000 or more are shortened to two decimals and a unit; 9999 is left as it is.
        Assert.Equal("12.34K", MathChange.OnChangeGlodNumber("12345"));
        Assert.Equal("1.50T", MathChange.OnChangeGlodNumber("1500000000000"));
        Assert.Equal("2.00aa", MathChange.OnChangeGlodNumber("2000000000000000"));
        Assert.True(DataManager.OnGetBossTotalBlood(1500) > DataManager.OnGetBossTotalBlood(1000));
        Assert.True(float.IsFinite(DataManager.OnGetBossTotalBlood(100000)));
        int calls = 0;
        Callback count = () => calls++;
        // Broadcasting a name with no listener must not throw; after RemoveListener the second
        // broadcast does not reach the counter, so it stays at 1.
        Messenger.Broadcast("none");
        Messenger.AddListener("e", count);
        Messenger.Broadcast("e");
        Messenger.RemoveListener("e", count);
        Messenger.Broadcast("e");
        Assert.Equal(1, calls);
    }
}
