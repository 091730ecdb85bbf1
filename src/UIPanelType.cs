/// <summary>
/// UIManager builds only the first three; the others are logged and ignored.
/// </summary>
public enum UIPanelType
{
    MainUI,
    AutoUI,
    OfflineUI,
    ShopUI,
    SetUI,
    RankUI
}
