/*
 * Static store for config and save data. OnInitData must run first: it fills the id-keyed config
 * dictionaries from the JSON asset, seeds PlayerPrefs for a new player and works out the time away
 * from the last saved stamp. Gold is kept in PlayerPrefs as a BigInteger string, and each gold
 * change also stamps the current Unix time, which the next start reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using JsonConfigs;
using MoreMountains.NiceVibrations;
using Newtonsoft.Json;
using UnityEngine;

//配置与存档数据
public static class DataManager
{
    public const int MERGE_MAX_POS = 12;//合成位置数量
    public const int TUOLUO_MAX_LEVEL = 20;//陀螺最高等级
    public const int FIRE_NUMBER = 5;//最多同时上阵
    public const float JUMP_MONEY_TIME = 20;//上阵时间 秒
    public const int AUTO_BUY_DIAMOND = 20;//自动合成所需钻石
    public const int AUTO_MERGE_TIME = 60;//自动合成时间 秒
    const int START_GOLD = 1000;
    const int START_DIAMOND = 30;
    const int TASK_HC_GOAL = 10;//每日合成任务目标
    const int OFFLINE_MIN = 60;
    const int OFFLINE_MAX = 8 * 3600;

    public static Dictionary<int, TuoLuoBase> cgf_tuoluobase = new Dictionary<int, TuoLuoBase>();
    public static Dictionary<int, BossData> cfg_bossdata = new Dictionary<int, BossData>();
    //离线秒数 启动时读取
    static long offline_seconds;

    public static void OnInitData()
    {
        DataJsonRoot root = JsonConvert.DeserializeObject<DataJsonRoot>(Resources.Load(ResPath.tuoluobasePath).ToString());
        // ToDictionary throws on a repeated ID, so config IDs must be unique.
        cgf_tuoluobase = root.TuoLuoBase.ToDictionary(t => t.ID);
        cfg_bossdata = root.BossData.ToDictionary(b => b.ID);
        //新玩家默认数据
        if (!PlayerPrefs.HasKey(DataEvents.Data_boss_level))
        {
            for (int i = 0; i < MERGE_MAX_POS; i++)
                PlayerPrefs.SetString(DataEvents.Data_TL_ + i, "0#0");
            PlayerPrefs.SetInt(DataEvents.Data_boss_level, 1);
            PlayerPrefs.SetInt(DataEvents.Data_Tl_Merge_Max, 1);
            PlayerPrefs.SetString(DataEvents.Data_gold, START_GOLD.ToString());
            PlayerPrefs.SetInt(DataEvents.Data_diamond, START_DIAMOND);
            PlayerPrefs.SetString(DataEvents.Data_today_task_hc, TASK_HC_GOAL + "#0");
        }
        // A missing or unparsable stamp counts as 0, which gives no offline time.
        long last = long.TryParse(PlayerPrefs.GetString(DataEvents.Data_last_time), out long t) ? t : 0;
        offline_seconds = last > 0 ? DateTimeOffset.UtcNow.ToUnixTimeSeconds() - last : 0;
    }

    //金币变化 返回当前金币
    public static string OnChangeGold(BigInteger gold)
    {
        // The change is signed, so a negative amount spends gold.
        BigInteger now = BigInteger.Parse(PlayerPrefs.GetString(DataEvents.Data_gold, "0")) + gold;
        PlayerPrefs.SetString(DataEvents.Data_gold, now.ToString());
        PlayerPrefs.SetString(DataEvents.Data_last_time, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        return now.ToString();
    }

    //钻石变化 返回当前钻石
    public static int OnChangeDiamond(int diamond)
    {
        int now = PlayerPrefs.GetInt(DataEvents.Data_diamond) + diamond;
        PlayerPrefs.SetInt(DataEvents.Data_diamond, now);
        return now;
    }

    public static int GetMergeMax()
    {
        return PlayerPrefs.GetInt(DataEvents.Data_Tl_Merge_Max);
    }

    //购买价格 每买一次涨 10%
    public static BigInteger OnGetTuoLuoBuyGold(int id)
    {
        BigInteger gold = cgf_tuoluobase[id].Gold;
        // GetInt gives 0 for an id never bought, so the base price stands.
        int number = PlayerPrefs.GetInt(DataEvents.Data_buy_number_ + id);
        for (int i = 0; i < number; i++)
            gold = gold * 11 / 10;
        return gold;
    }

    public static void OnUpdateTuoLuoBuyNumber(int id)
    {
        PlayerPrefs.SetInt(DataEvents.Data_buy_number_ + id, PlayerPrefs.GetInt(DataEvents.Data_buy_number_ + id) + 1);
    }

    //boss 总血量
    public static float OnGetBossTotalBlood(int level)
    {
        return 50f * level * level;
    }

    //离线收益：至少一分钟，最多 8 小时，按分钟乘以最高等级的收益
    public static bool IsCheckOpenOffline()
    {
        if (offline_seconds < OFFLINE_MIN)
            return false;
        // Capped at 8 hours, then cut to whole minutes: 3 h 10 min 30 s gives 190.
        long minutes = Math.Min(offline_seconds, OFFLINE_MAX) / 60;
        // Uses the entry whose id is 1000 plus GetMergeMax, for example 1003 when that value is 3.
        OfflineUI.total_gold = minutes * cgf_tuoluobase[1000 + GetMergeMax()].Income;
        return true;
    }

    public static void OnVibrate()
    {
        MMVibrationManager.Vibrate();
    }
}
