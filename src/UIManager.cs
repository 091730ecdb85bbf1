/*
 * Creates each panel on first request, caches it by type and shows it. Only MainUI, AutoUI and
 * OfflineUI are built; any other type is logged and ignored. Showing MainUI first hides every
 * other cached panel, while showing another type leaves open panels up, so they stack over the
 * main panel. OnOpenGuide registers GuideLayerUI for the guide component before creating it, so
 * the created object can be cast.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

//面板管理：首次显示时创建，主面板之上打开其他面板
public class UIManager
{
    private Dictionary<UIPanelType, BasePanel> panels = new Dictionary<UIPanelType, BasePanel>();

    public void MainUIManager()
    {
        ShowPanel(UIPanelType.MainUI);
    }

    public void ShowPanel(UIPanelType uiPanelType)
    {
        if (!panels.TryGetValue(uiPanelType, out BasePanel panel))
        {
            switch (uiPanelType)
            {
                case UIPanelType.MainUI: panel = new MainPanel("MainUI", uiPanelType, this); break;
                case UIPanelType.AutoUI: panel = new AutoUI("MainUI", uiPanelType, this); break;
                case UIPanelType.OfflineUI: panel = new OfflineUI("MainUI", uiPanelType, this); break;
                default:
                    Debug.Log("面板不在本项目中: " + uiPanelType);
                    return;
            }
            panels[uiPanelType] = panel;
        }
        //回到主面板时关闭其他面板
        if (uiPanelType == UIPanelType.MainUI)
            foreach (BasePanel other in panels.Values)
                if (other != panel)
                    other.Hide();
        panel.Show();
    }

    //新手引导
    public void OnOpenGuide(GButton btn)
    {
        UIObjectFactory.SetPackageItemExtension("ui://MainUI/GuideLayer", typeof(GuideLayerUI));
        GuideLayerUI guide = (GuideLayerUI)UIPackage.CreateObject("MainUI", "GuideLayer");
        GRoot.inst.AddChild(guide);
        guide.OnGuideBtn(btn);
    }
}
