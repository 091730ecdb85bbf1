//事件名与存档键
public class DataEvents
{
    /// <summary>
    /// Shared string constants. DataManager appends a slot index to Data_TL_ and a TuoLuoBase id to
    /// Data_buy_number_, and keeps gold as a BigInteger string.
    /// </summary>
    public const string Event_IsFire = "Event_IsFire";
    public const string Event_ads_merge = "Event_ads_merge";
    public const string Event_ads_Offline = "Event_ads_Offline";
    //合成位置 + 下标，存 "等级#上阵"
    public const string Data_TL_ = "Data_TL_";
    public const string Data_boss_level = "Data_boss_level";
    public const string Data_boss_blood = "Data_boss_blood";
    public const string Data_today_level_ = "Data_today_level_";
    /// <summary>
    /// Held as "goal#count"; a new player starts at "10#0".
    /// </summary>
    public const string Data_today_task_hc = "Data_today_task_hc";
    public const string Data_Tl_Merge_Max = "Data_Tl_Merge_Max";
    public const string Data_gold = "Data_gold";
    public const string Data_diamond = "Data_diamond";
    //购买次数 + 陀螺id
    public const string Data_buy_number_ = "Data_buy_number_";
    public const string Data_last_time = "Data_last_time";
}
