/*
 * Shows an offline gold amount and pays it into MainPanel. The collect button credits it once; a
 * finished rewarded ad, signalled through Event_ads_Offline, credits it doubled. Both paths then
 * return to the main panel.
 */
using FairyGUI;
using System.Numerics;
using UnityEngine;

public class OfflineUI : BasePanel
{
    /// <summary>
    /// Not assigned in this class; OnShown displays it, and both payout paths read it.
    /// </summary>
    public static BigInteger total_gold;
    public OfflineUI(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {


    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_get").onClick.Add(() =>
        {
            MainPanel.Instace.OnGetGold(total_gold );
            ToOtherPanel(UIPanelType.MainUI);
            OnSendTipBoxUI("成功领取");
        });

     
        Messenger.AddListener(DataEvents.Event_ads_Offline, OnAdsFinish);
        contentPane.GetChild("btn_ads").onClick.Add(() =>
        {
            // Completion comes back through Event_ads_Offline, which triggers OnAdsFinish.
            AdsManager.Instance.GameShowReward(DataEvents.Event_ads_Offline);
        });
    }

    private void OnAdsFinish()
    {
        MainPanel.Instace.OnGetGold(total_gold *2);
        ToOtherPanel(UIPanelType.MainUI); 
    }

    protected override void OnShown()
    {
        OnScaleShow();
        contentPane.GetChild("txt_gold").text = total_gold.ToString();
        Debug.Log("total_gold=" + total_gold);
    }
}
