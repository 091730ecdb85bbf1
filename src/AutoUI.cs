/*
 * Runs a panel that lets the player start a timed auto-merge, paid for with diamonds or by
 * watching a rewarded ad. Both routes end in OnAutoMerge, which drives state on the shared
 * MainPanel.Instace: it plays its t_auto transition, sends the player back to the main UI and
 * applies the diamond change. The diamond button's label shows the current balance and is
 * refreshed whenever the panel is shown and shortly after a purchase.
 */
using FairyGUI;
using UnityEngine;

public class AutoUI : BasePanel
{
    public AutoUI(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager) { }
    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_diamond").onClick.Add(() =>
        {
            ToCloseUI();
            ToOtherPanel(UIPanelType.ShopUI);
        });
        contentPane.GetChild("btn_speed").text = DataManager.AUTO_BUY_DIAMOND + "";
        contentPane.GetChild("txt_time").text = DataManager.AUTO_MERGE_TIME + "";
        contentPane.GetChild("btn_back").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.MainUI);
        });
        contentPane.GetChild("btn_speed").onClick.Add(()=> 
        {
            if (!MainPanel.Instace.isAutoMerge)
            {
                // OnChangeDiamond is called with 0 here to get the balance to compare with the
                // price.
                if (DataManager.OnChangeDiamond(0) >= DataManager.AUTO_BUY_DIAMOND)
                {
                    // The negated price is passed on, so OnGetDiamond takes the diamonds away.
                    OnAutoMerge(-DataManager.AUTO_BUY_DIAMOND);
                }
                else
                {
                    Debug.Log("钻石不够");
                }
            }
            else
            {
                Debug.Log("自动合成中....");
            }
        });
        
        // When the rewarded ad reports completion through this event, OnAdsFinish starts
        // auto-merge at no diamond cost.
        Messenger.AddListener(DataEvents.Event_ads_merge, OnAdsFinish);
        contentPane.GetChild("btn_ads").onClick.Add(() => 
        { 
            AdsManager.Instance.GameShowReward(DataEvents.Event_ads_merge);
        });
    }
    void OnAdsFinish()
    {
        OnAutoMerge(0);
    }
    void OnAutoMerge(int diamond)
    {
        // The flag, button title and timer are set only in the transition's completion callback,
        // so isAutoMerge stays false while the animation plays.
        MainPanel.Instace.t_auto.Play(()=> {
            MainPanel.Instace.isAutoMerge = true;
            MainPanel.Instace.btn_auto.title = DataManager.AUTO_MERGE_TIME + "";
            MainPanel.Instace.total_time = DataManager.AUTO_MERGE_TIME;
        });
        ToOtherPanel(UIPanelType.MainUI);
        MainPanel.Instace.OnGetDiamond(diamond);
        // The short delay lets the deduction apply before the label reads the balance again.
        OnUpdataMoney(0.1f);
    }
    protected override void OnShown()
    {
        OnUpdataMoney(0);
        OnScaleShow();
    }

    public void OnUpdataMoney(float _time)
    {
        GTween.DelayedCall(_time).OnComplete(() =>
        {
            contentPane.GetChild("btn_diamond").asButton.title = DataManager.OnChangeDiamond(0) + "";
        });
    }

}
