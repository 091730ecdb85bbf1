/*
 * A panel that wraps one component created from a FairyGUI package and sits on the root while
 * shown. Show attaches it, runs OnInitPannel on the first show only and OnShown on every show, and
 * Hide detaches it and calls OnHide. Subclasses reach other panels through the UIManager passed
 * in.
 */
using FairyGUI;

//面板基类：contentPane 取自包内与面板类型同名的组件
public abstract class BasePanel : GComponent
{
    protected GComponent contentPane;
    protected UIManager _uiManager;
    private bool isInit;

    public BasePanel(string packageName, UIPanelType uiPanelType, UIManager uiManager)
    {
        _uiManager = uiManager;
        UIPackage.AddPackage("UI/" + packageName);
        contentPane = UIPackage.CreateObject(packageName, uiPanelType.ToString()).asCom;
        AddChild(contentPane);
    }

    //先加入舞台再初始化，初始化时可能已经打开其他面板
    public void Show()
    {
        // Calling Show on a panel already shown does not add it twice, but OnShown still runs.
        if (parent == null)
            GRoot.inst.AddChild(this);
        if (!isInit)
        {
            isInit = true;
            OnInitPannel();
        }
        OnShown();
    }

    public void Hide()
    {
        // A panel never shown or already hidden returns here without calling OnHide.
        if (parent == null)
            return;
        GRoot.inst.RemoveChild(this);
        OnHide();
    }

    protected abstract void OnInitPannel();
    protected virtual void OnShown() { }
    protected virtual void OnHide() { }

    protected void ToOtherPanel(UIPanelType uiPanelType)
    {
        _uiManager.ShowPanel(uiPanelType);
    }

    protected void ToCloseUI()
    {
        Hide();
    }

    //提示框 1.5 秒后移除
    protected void OnSendTipBoxUI(string msg)
    {
        GComponent tip = UIPackage.CreateObject("MainUI", "tipbox").asCom;
        tip.GetChild("title").text = msg;
        GRoot.inst.AddChild(tip);
        GTween.DelayedCall(1.5f).OnComplete(tip.Dispose);
    }

    protected void OnScaleShow()
    {
        contentPane.GetTransition("t_show").Play();
    }
}
