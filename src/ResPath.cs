//Resources 下的资源路径
public class ResPath
{
    /// <summary>
    /// Paths under Resources for the JSON config DataManager reads at start, prefab folders,
    /// effects and one clip.
    /// </summary>
    public const string tuoluobasePath = "Configs/tuoluobase";
    /// <summary>
    /// Folder paths end with a slash so a file name can be appended.
    /// </summary>
    public const string tuoluoPath = "Prefabs/TuoLuo/";
    public const string bossPath = "Prefabs/Boss/";
    //特效
    public const string jinbihuishou = "Effects/jinbihuishou";
    public const string hecheng = "Effects/hecheng";
    public const string hengcheng_tishi = "Effects/hengcheng_tishi";
    public const string boss_tuowei = "Effects/boss_tuowei";
    public const string wofang_tuowei = "Effects/wofang_tuowei";
    public const string pengzhuang_huohua = "Effects/pengzhuang_huohua";
    public const string boss_siwang = "Effects/boss_siwang";
    //音效
    public const string clip_tlzj = "Audios/tlzj";
}
