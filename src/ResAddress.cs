public class ResAddress
{
    //陀螺图标 + 等级
    public const string TL_icon = "ui://Res_Common/";
}
