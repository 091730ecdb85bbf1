/*
 * Runs the main merge screen: a list of slots holding leveled tops, a buy button, drag-and-drop
 * that moves, swaps, merges, sells or deploys tops, a timed auto-merge mode, and the boss health
 * bar. Each slot's state is kept twice, in its level text and child visibility on screen and in
 * PlayerPrefs as "level#fire" under a key equal to the slot's name. A drag stores the source slot
 * in the gbtn_* fields. The drop handler on the target then sets merge_state and the sbtn_*
 * fields. The drag-end handler reads them to update the source slot. Gold changes go through
 * OnGetGold, which also refreshes the buy button through GetBuyinfo.
 */
using FairyGUI;
using System;
using System.Numerics;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class MainPanel : BasePanel
{
    /// <summary>
    /// Number of slots in merger_list; it becomes numItems, so every slot loop below runs over this
    /// many entries.
    /// </summary>
    public int UnLockMaxPos = DataManager.MERGE_MAX_POS;//当前可用合成位置
    /// <summary>
    /// Assigned in the constructor so other panels, such as OfflineUI, can credit gold through this
    /// instance.
    /// </summary>
    public static MainPanel Instace;
    /// <summary>
    /// While true, OnUpdate counts total_time down each frame and keeps calling OnAutoMerge.
    /// </summary>
    public bool isAutoMerge;//自动合成

    /// <summary>
    /// Seconds left in auto-merge mode; auto merge stops once it falls below zero.
    /// </summary>
    public float total_time;
    public GButton btn_auto;
    public Transition t_auto;

    /// <summary>
    /// Cooldown gate for OnAutoMerge: cleared when a pass starts and set again after 1 s, or at
    /// once if no pair was found.
    /// </summary>
    private bool isAutoComplete;
    /// <summary>
    /// Cooldown gate for OnAutoFire, reopened 2 s after each attempt.
    /// </summary>
    private bool isAutoFire;//是否自动上阵
    //======================拖拽节点信息 =========================
    private GButton btn_del;
    private Transition t_btn_del;
    public GButton btn_buy;
    private GList merger_list;
    private GComponent merge_anim;
    /// <summary>
    /// Outcome of the last drop, written by the onDrop handlers and read by the drag-end handler to
    /// decide what happens to the source slot.
    /// </summary>
    private TuoLuoState merge_state;
    //开始拖拽的物体名称及信息
    private string gbtn_name;
    private string gbtn_level;
    private string gbtn_fire;
    private MainMergeItem gbtnItem;
    //  目标物体名称及信息
    private string sbtn_name;
    private string sbtn_level;
    private string sbtn_fire;
    private MainMergeItem sbtnItem;
    /// <summary>
    /// Set at drag start when the dragged slot is not deployed.
    /// </summary>
    public static bool isDragHave;//是否是拖拽物体而且是有等级物体
    private GButton btn_gold;
    private GButton btn_diamond;
    /// <summary>
    /// Publishes the instance through the static Instace as soon as the panel is constructed.
    /// </summary>
    public MainPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
        Instace = this;
    }
    /// <summary>
    ///UI初始化
    /// </summary>
    protected override void OnInitPannel()
    {
        // Paired with the removal in OnHide; when the event fires, merge_state becomes FIRE, so
        // the drag-end handler marks the source slot as deployed.
        Messenger.AddListener(DataEvents.Event_IsFire, OnFinishFire);//陀螺是否上阵成功
        //==============加载 脱落item======================
        UIObjectFactory.SetPackageItemExtension("ui://MainUI/main_merge", typeof(MainMergeItem));
        Object zhanpan = Resources.Load("Prefabs/zhanpan");
        GGraph gGraph = contentPane.GetChild("n17").asGraph;//地图节点 战斗场景
        Vector2 v = GRoot.inst.LocalToGlobal(gGraph.position);
        // FairyGUI global coordinates grow downward, Unity screen coordinates grow upward, so y is
        // flipped before the camera conversion.
        v.y = Screen.height - v.y;//实例化 战斗场景
        Vector3 worldTarget = Camera.main.ScreenToWorldPoint(v) + Camera.main.transform.position;
        GameObject go = (GameObject)Object.Instantiate(zhanpan);
        go.name = "BattleScene";
        go.transform.localPosition = Vector3.zero;
        // Single touch keeps one drag at a time, because all drag state lives in shared fields.
        Input.multiTouchEnabled = false;
        //附加跳转面板
        contentPane.GetChild("btn_shop").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.ShopUI);
        });
        contentPane.GetChild("btn_set").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.SetUI);
        });
        contentPane.GetChild("btn_rank").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.RankUI);
        });
        btn_gold = contentPane.GetChild("btn_gold").asButton;
        btn_diamond = contentPane.GetChild("btn_diamond").asButton;
        btn_gold.onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.ShopUI);
        });
        btn_diamond.onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.ShopUI);
        });
        //===============删除节点======================
        btn_del = contentPane.GetChild("btn_del").asButton;
        t_btn_del = contentPane.GetTransition("t_btn_del");
        // Lets the delete button receive dropped slots; OnSetBtn recognises it by the name
        // "btn_del" and sells the top.
        OnSetBtn(btn_del);
        //=============== 功能按钮 =========================
        btn_buy = contentPane.GetChild("btn_buy").asButton;
        btn_buy.onClick.Add(() =>
        {
            // -1 makes BuyTuoLuo take the level GetBuyinfo picks; state 1 pays in gold.
            BuyTuoLuo(-1, 1, 0);

        });
        GButton btn_fire = contentPane.GetChild("btn_fire").asButton;
        // Drops on this button go through the "btn_fire" branch of OnSetBtn.
        OnSetBtn(btn_fire);
        //自动合成
        btn_auto = contentPane.GetChild("btn_auto").asButton;//自动合成按钮
        t_auto = btn_auto.GetTransition("t_auto");
        btn_auto.onClick.Add(() =>
        {
            // Opening AutoUI again is blocked while a countdown is running.
            if (isAutoMerge)
            {
                Debug.Log("自动合成中");
                return;
            }
            ToOtherPanel(UIPanelType.AutoUI);
        });
        //===============初始化脱落=======================
        merger_list = contentPane.GetChild("merger_list").asList;
        // The renderer is assigned before numItems, because setting numItems renders each slot
        // from PlayerPrefs.
        merger_list.itemRenderer = RenderListItemMerge;
        merger_list.numItems = UnLockMaxPos;//脱落最大个数
        merge_anim = contentPane.GetChild("merge_anim").asCom;
        merge_anim.visible = false;
        isAutoComplete = true;
        isAutoFire = true;
        GetBuyinfo();
        // Passing zero only refreshes the titles; the scale animation plays only for a positive
        // gain.
        OnGetGold(0);
        OnGetDiamond(0);


        if (DataManager.IsCheckOpenOffline())
            ToOtherPanel(UIPanelType.OfflineUI);//离线收益
    }

    //填充列表
    private void RenderListItemMerge(int index, GObject obj)
    {
        // Fills one slot from its saved "level#fire" string; only the level part is used here, and
        // deployment is not restored.
        MainMergeItem gButton = (MainMergeItem)obj;
        string[] data = PlayerPrefs.GetString(DataEvents.Data_TL_ + index).Split('#');
        // The slot name doubles as its PlayerPrefs key; later saves write through gbtn.name and
        // sbtn.name.
        gButton.name = DataEvents.Data_TL_ + index;
        gButton.GetChild("level").text = data[0];
        // Level 0 marks an empty slot: icon 0 and no level badge.
        if (int.Parse(data[0]) > 0) //有陀螺信息
        {
            gButton.icon = ResAddress.TL_icon + data[0];
            gButton.GetChild("math").visible = true;

        }
        else  //无陀螺信息
        {
            gButton.icon = ResAddress.TL_icon + 0;
            gButton.GetChild("math").visible = false;
        }

        gButton.draggable = true;
        // Each render adds drag and drop handlers to the item.
        OnDargBtn(gButton);
        OnSetBtn(gButton);
        // Enlarges the dragged icon to 1.2 times its size.
        DragDropManager.inst.dragAgent.SetScale(1.2f, 1.2f);
    }
    //检查列表是否有空位置
    public int isCheckPos()
    {
        // Returns the index of the first slot whose level text is "0", or -1 when every slot is
        // taken; BuyTuoLuo places new tops there.
        for (int i = 0; i < merger_list.numItems; i++)
        {
            if (merger_list.GetChildAt(i).asButton.GetChild("level").text == "0")
            {
                return i;
            }
        }

        return -1;
    }
    //检查上阵位置
    public bool isCheckFire()
    {
        // Counts slots whose fire marker is visible, meaning the top is deployed.
        int fireCount = 0;
        for (int i = 0; i < merger_list.numItems; i++)
        {

            if (merger_list.GetChildAt(i).asButton.GetChild("fire").visible)
            {
                fireCount++;
            }
        }

        // At most FIRE_NUMBER tops may be deployed at once; a count at or above it returns false.
        return fireCount < DataManager.FIRE_NUMBER;
    }

    //获得当前等级 购买价格
    public int GetBuyinfo()
    {
        // Chooses the level the buy button offers: the highest affordable level among max-4, max-5
        // and max-6. Otherwise it falls back to max-7, or to 1. Example: max 10 checks levels 6,
        // 5, 4. With too little gold it shows level 3, disabled. Buy prices are looked up at level
        // + 1000.
        int max = DataManager.GetMergeMax();
        // OnChangeGold(0) is how the current balance is read; it comes back as a string.
        BigInteger nowGold = BigInteger.Parse(DataManager.OnChangeGold(0));
        if (max - 4 > 0)
        {
            for (int i = max - 4; i > max - 7; i--)
            {
                int level = i + 1000;
                // The >= 1001 check skips level 0 and below, which has no price entry.
                if (level >= 1000 + 1 && nowGold >= DataManager.OnGetTuoLuoBuyGold(level))
                {
                    btn_buy.title = MathChange.OnChangeGlodNumber(DataManager.OnGetTuoLuoBuyGold(level).ToString());
                    btn_buy.enabled = true;
                    btn_buy.icon = ResAddress.TL_icon + i;
                    return i;
                }
            }
        }
        // The fallback is shown either way; only its enabled state depends on the balance.
        int fallback_level = max - 7 > 0 ? max - 7 : 1;
        btn_buy.enabled = nowGold >= DataManager.OnGetTuoLuoBuyGold(fallback_level + 1000);
        btn_buy.title = MathChange.OnChangeGlodNumber(DataManager.OnGetTuoLuoBuyGold(fallback_level + 1000).ToString());
        btn_buy.icon = ResAddress.TL_icon + fallback_level;
        return fallback_level;
    }
    //state  1 金币购买  2：钻石购买  0  免费
    public void BuyTuoLuo(int level, int state, int diamond)
    {
        // A full list aborts before any payment with a tip.
        int pos = isCheckPos();
        if (pos < 0)
        {
            OnSendTipBoxUI("位置已满");
            return;
        }
        // A negative level means "what the buy button offers"; a caller can pass a specific level
        // instead.
        int new_level = level < 0 ? GetBuyinfo() : level;
        BigInteger nowGold = BigInteger.Parse(DataManager.OnChangeGold(0));
        int index = new_level + 1000;
        if (new_level > 0)
        {
            bool isBuy = false;
            // Gold purchases also record the buy count and refresh the button, since the price and
            // offered level may change.
            if (state == 1 && nowGold >= DataManager.OnGetTuoLuoBuyGold(index))
            {
                isBuy = true;
                OnGetGold(-DataManager.OnGetTuoLuoBuyGold(index));//所需金币
                DataManager.OnUpdateTuoLuoBuyNumber(index);
                GetBuyinfo();
            }
            else if (state == 0)
            {
                isBuy = true;
            }
            else if (state == 2 && DataManager.OnChangeDiamond(0) >= diamond)
            {
                isBuy = true;
                OnGetDiamond(-diamond);
            }
            // When payment fails, isBuy stays false and nothing changes.
            if (isBuy)
            {
                GButton gButton = merger_list.GetChildAt(pos).asButton;
                gButton.icon = ResAddress.TL_icon + new_level;
                gButton.GetChild("level").text = new_level.ToString();
                gButton.GetChild("math").visible = true;
                gButton.GetChild("fire").visible = false;
                // A new top is saved with fire flag 0, undeployed.
                PlayerPrefs.SetString(DataEvents.Data_TL_ + pos, new_level + "#" + 0);
            }
        }
    }
    //更新boss血量
    public void OnUpdataBossBlood(float blood)
    {
        // Subtracts damage from the saved boss health and shows the remaining fraction of this
        // level's total. Example: 100 saved, total 200, damage 30 leaves 70 and a fill of 0.35.
        int bossLevel = PlayerPrefs.GetInt(DataEvents.Data_boss_level);
        contentPane.GetChild("txt_level").text = bossLevel.ToString();
        //血量变化
        float bossBlood = PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) - blood;
        float bloodRatio = bossBlood / DataManager.OnGetBossTotalBlood(bossLevel);
        contentPane.GetChild("boss_blood").asImage.fillAmount = bloodRatio;
        PlayerPrefs.SetFloat(DataEvents.Data_boss_blood, bossBlood);
        // Death is detected only once the remaining health goes below zero.
        if (bloodRatio < 0)
        {
            Debug.Log("boss  die");
            // On every fifth level a reward record "1#1" is written for that level.
            if (bossLevel % 5 == 0)//击杀5关boss  随机奖励
            {
                PlayerPrefs.SetString(DataEvents.Data_today_level_ + bossLevel, "1#1");
            }
            PlayerPrefs.SetInt(DataEvents.Data_boss_level, bossLevel + 1);
            OnGetDiamond(2);
            // The respawn call runs 5 s later through InputManager.
            GTween.DelayedCall(5.0f).OnComplete(() =>
            {
                InputManager.Instance.OnBossTuoLuo();//boss死亡  5秒后重生
            });
        }
    }

    #region 金币  钻石变化
    public void OnGetGold(BigInteger gold)
    {
        // OnChangeGold applies the delta and returns the new balance as text, which is formatted
        // for the title.
        btn_gold.title = MathChange.OnChangeGlodNumber(DataManager.OnChangeGold(gold));
        if (gold > 0)
            btn_gold.GetTransition("t_scale").Play();
        // Recomputed because the affordable level and the button's enabled state depend on the
        // balance.
        GetBuyinfo();
    }
    public void OnGetDiamond(int diamond)
    {
        btn_diamond.title = DataManager.OnChangeDiamond(diamond).ToString();
    }
    #endregion
    protected override void OnUpdate()
    {
        if (isAutoMerge) //自动合成   
        {

            total_time -= Time.deltaTime;
            // Shows whole seconds rounded up: 4.3 s left reads "5s".
            btn_auto.title = (int)total_time + 1 + "s";
            // Called every frame; isAutoComplete throttles it to at most one merge pass per
            // second.
            OnAutoMerge();
            if (total_time < 0)
            {
                isAutoMerge = false;
                // Plays the button transition backwards when the countdown ends.
                t_auto.PlayReverse(() => { });
            }
        }
        // F and G open the guide on the buy and auto buttons.
        if (Input.GetKeyDown(KeyCode.F))
            _uiManager.OnOpenGuide(btn_buy);
        if (Input.GetKeyDown(KeyCode.G))
            _uiManager.OnOpenGuide(btn_auto);
    }


    //判断是否有相同的按钮 显示特效
    private void isCheckCommentLevel(GButton gbtn, bool isShow)
    {
        // With isShow true, lights the effect on every other slot whose level text matches the
        // dragged one; with false, hides the effect on all slots.
        for (int i = 0; i < merger_list.numItems; i++)
        {
            GButton gButton = merger_list.GetChildAt(i).asButton;
            if (isShow)
            {
                //如果一致显示
                if (gButton.GetChild("level").text == gbtn.GetChild("level").text && gbtn.name != gButton.name)
                    gButton.GetChild("effect_comment").visible = true;
            }
            else
                gButton.GetChild("effect_comment").visible = false;
        }
    }


    //改变btn按钮 拖拽
    //=====================================================================================
    //拖动的时候默认为null
    private void OnDargBtn(GButton gbtn)
    {
        // Drag start stores the source slot in the shared gbtn_* fields and sets merge_state to
        // START, so a drop on nothing leaves the slot unchanged.
        gbtn.onDragStart.Add((context) =>
        {
            if (gbtn.icon != null)
            {
                gbtnItem = (MainMergeItem)gbtn;
                merge_state = TuoLuoState.START;
                InputManager.Instance.drag_level = gbtn.GetChild("level").text;

                // The default drag is suppressed; the shared drag agent carries the icon URL as
                // drag data, and the drop handler reads it back.
                context.PreventDefault();
                DragDropManager.inst.StartDrag(gbtn, gbtn.icon, gbtn.icon, (int)context.data);
                DragDropManager.inst.dragAgent.position += new Vector3(10, 0, 0);
                gbtn.GetChild("icon").alpha = 0.4f;
                // Only non-empty slots make the delete button pulse and highlight their merge
                // partners.
                if (gbtn.GetChild("level").text != "0")
                {
                    t_btn_del.Play();
                    t_btn_del.SetAutoPlay(true, -1, 0f);
                    isCheckCommentLevel(gbtn, true);
                }
                gbtn_name = gbtn.name;
                gbtn_level = gbtn.GetChild("level").text;
                gbtn_fire = gbtn.GetChild("fire").visible ? "1" : "0";
                if (!gbtn.GetChild("fire").visible)
                    isDragHave = true;
            }

        });
        //结束拖拽
        DragDropManager.inst.dragAgent.onDragEnd.Add((context) =>
        {
            t_btn_del.Stop();
            t_btn_del.SetAutoPlay(false, 1, 0f);
            btn_del.alpha = 0.5f;
            gbtn.GetChild("icon").alpha = 1f;
            // Relies on the target's onDrop having already set merge_state and the sbtn_* fields
            // for this drag.
            if (gbtn_name == gbtn.name)
            {
                // Moving to an empty slot, merging and selling all leave the source slot empty.
                if (merge_state == TuoLuoState.NULL || merge_state == TuoLuoState.MERGE || merge_state == TuoLuoState.DELETE)
                {
                    DelBtnInfo(gbtn);
                    Debug.Log("删除自己==" + gbtn.name + "    " + merge_state);
                }
                else if (merge_state == TuoLuoState.MAX)
                {
                    Debug.Log("达到最大值");
                    gbtn.GetChild("icon").alpha = 1f;
                }
                else if (merge_state == TuoLuoState.EXCHANGE)
                {
                    Debug.Log("互换位置");
                    gbtn.icon = ResAddress.TL_icon + sbtn_level;
                    gbtn.GetChild("level").text = sbtn_level;
                    PlayerPrefs.SetString(gbtn.name, sbtn_level + "#" + sbtn_fire);
                }
                else if (merge_state == TuoLuoState.FIRE)
                {
                    ((MainMergeItem)gbtn).OnSetFire(true);
                }
                isCheckCommentLevel(gbtn, false);
            }

        });
    }

    //删除按钮信息
    private void DelBtnInfo(GButton atBtn)
    {
        // Resets a slot to empty on screen and saves "0#0" under its name.
        atBtn.icon = ResAddress.TL_icon + 0;
        atBtn.GetChild("level").text = "0";
        atBtn.GetChild("math").visible = false;
        atBtn.GetChild("icon").alpha = 1f;
        atBtn.GetChild("fire").visible = false;
        PlayerPrefs.SetString(atBtn.name, "0#0");
    }
    //设置按钮 接受拖拽
    private void OnSetBtn(GButton sbtn)
    {
        // Every drop target uses this handler: the delete button, the fire button and each slot.
        sbtn.onDrop.Add(context =>
        {
            sbtn_name = sbtn.name;
            // Dragging an empty slot does nothing.
            if (gbtn_level == "0")
                return;
            if (sbtn_name == gbtn_name) //如果是拖拽到自己 退出
                return;
            if (sbtn_name == "btn_del")
            {
                merge_state = TuoLuoState.DELETE;
                Debug.Log("分解得到金币==" + gbtn_level);
                GGraph effect = sbtn.GetChild("effect").asGraph;
                GameObject jinbi = Object.Instantiate(Resources.Load<GameObject>(ResPath.jinbihuishou));
                jinbi.transform.localPosition = Vector3.zero;

                GoWrapper goWrapper = new GoWrapper(jinbi);
                goWrapper.gameObject.transform.localScale = Vector3.one * 60;
                effect.SetNativeObject(goWrapper);
                Object.Destroy(goWrapper.gameObject, 2f);
                // Selling returns half the configured Gold of entry 1000 + level. Example: half of
                // 500 is 250.
                int getGold = DataManager.cgf_tuoluobase[1000 + int.Parse(gbtn_level)].Gold / 2;
                OnGetGold(getGold);
            }
            else if (sbtn_name == "btn_fire")
            {
                merge_state = TuoLuoState.FIRE;
                // The save goes under the key "btn_fire", with fire flag 1.
                PlayerPrefs.SetString(sbtn_name, gbtn_level + "#" + 1);
            }
            else
            {
                sbtnItem = (MainMergeItem)sbtn;
                sbtn_level = sbtn.GetChild("level").text;
                sbtn_fire = sbtn.GetChild("fire").visible ? "1" : "0";
                Debug.Log("接受的物体==" + sbtn_name + "  " + sbtn_level + "   sbtn_fire=" + sbtn_fire);
                // Empty target: the top moves over together with its fire flag, and jumpTime is
                // copied from the source item.
                if (sbtn_level == "0")
                {
                    merge_state = TuoLuoState.NULL;
                    sbtn.icon = (string)context.data;
                    sbtn.GetChild("level").text = gbtn_level;
                    sbtn.GetChild("math").visible = true;
                    Debug.Log("赋值成功====" + gbtn_fire);
                    sbtn.GetChild("icon").alpha = 1f;
                    PlayerPrefs.SetString(sbtn_name, gbtn_level + "#" + gbtn_fire);
                    sbtnItem.jumpTime = gbtnItem.lastTime;
                    Debug.Log("<color=green>对为空 直接赋值 = </color>" + sbtn_name + " " + PlayerPrefs.GetString(sbtn_name));
                }
                else if (gbtn_level == sbtn_level)
                {
                    if (int.Parse(sbtn_level) >= DataManager.TUOLUO_MAX_LEVEL)
                    {
                        merge_state = TuoLuoState.MAX;
                        Debug.Log("已经达到最高等级");
                    }
                    else
                    {
                        merge_state = TuoLuoState.MERGE;
                        Transition t = merge_anim.GetTransition("t_merge");
                        merge_anim.GetChild("left").asLoader.url = ResAddress.TL_icon + sbtn_level;
                        merge_anim.GetChild("right").asLoader.url = ResAddress.TL_icon + sbtn_level;
                        merge_anim.visible = true;
                        merge_anim.position = merger_list.position + sbtn.position + new Vector3(100, 50, 0);
                        // Kept for the callback: another drop may change the shared fields while the animation plays.
                        string merge_level = sbtn_level;
                        t.Play(() =>
                        {
                            // Example: two level-3 tops become one level 4, saved as "4#0", which
                            // is undeployed.
                            merge_level = (int.Parse(merge_level) + 1).ToString();
                            sbtn.GetChild("icon").alpha = 1f;
                            sbtn.icon = ResAddress.TL_icon + merge_level;
                            sbtn.GetChild("level").text = merge_level;
                            PlayerPrefs.SetString(sbtn.name, merge_level + "#0");
                            Debug.Log("升级成功");
                            merge_anim.visible = false;
                            OnUpdateMax(int.Parse(merge_level));
                            GGraph effect = sbtn.GetChild("effect").asGraph;
                            GameObject hecheng = Object.Instantiate(Resources.Load<GameObject>(ResPath.hecheng));
                            GoWrapper goWrapper = new GoWrapper(hecheng);
                            goWrapper.gameObject.transform.localScale = Vector3.one * 60;
                            effect.SetNativeObject(goWrapper);
                            Object.Destroy(goWrapper.gameObject, 2f);
                            OnDataHeCheng();
                        });
                    }
                }
                else
                {
                    merge_state = TuoLuoState.EXCHANGE;
                    Debug.Log("  有了  但是不一样  切换位置  ");
                    sbtn.icon = ResAddress.TL_icon + gbtn_level;
                    sbtn.GetChild("level").text = gbtn_level;
                    sbtn.GetChild("icon").alpha = 1f;
                    PlayerPrefs.SetString(sbtn_name, gbtn_level + "#" + gbtn_fire);
                }
            }
        });
    }

    private void OnDataHeCheng()
    {
        // The record has the form "x#count"; the first field is kept and the count goes up by one,
        // so "10#3" becomes "10#4".
        string[] taskdata = PlayerPrefs.GetString(DataEvents.Data_today_task_hc).Split('#');
        int next_complete = int.Parse(taskdata[1]) + 1;
        PlayerPrefs.SetString(DataEvents.Data_today_task_hc, taskdata[0] + "#" + next_complete);
    }
    private void OnFinishFire()
    {
        merge_state = TuoLuoState.FIRE;
    }

    //检查最大等级
    private void OnUpdateMax(int level)
    {
        // Keeps the highest level ever merged; lower results leave it unchanged.
        int myMerge = PlayerPrefs.GetInt(DataEvents.Data_Tl_Merge_Max);
        if (level > myMerge)
            PlayerPrefs.SetInt(DataEvents.Data_Tl_Merge_Max, level);
    }

    private void OnAutoFire()
    {
        // Runs at most every 2 s, and only while fewer than FIRE_NUMBER tops are deployed.
        if (isAutoFire && isCheckFire())
        {
            isAutoFire = false;
            for (int i = 0; i < merger_list.numItems; i++)
            {
                GButton btn = merger_list.GetChildAt(i).asButton;
                // Picks the first occupied, undeployed slot; the break at the end deploys only one
                // per call.
                if (!btn.GetChild("fire").visible && int.Parse(btn.GetChild("level").text) > 0)
                {
                    GLoader fire = contentPane.GetChild("fire_icon").asLoader;
                    fire.visible = true;
                    fire.url = btn.icon;
                    fire.position = merger_list.position + btn.position + new Vector3(80, 90, 0);
                    // The flying icon lands at a random offset of up to 80 around the fire button,
                    // so deployments spread out.
                    Vector3 targetPos = contentPane.GetChild("btn_fire").position + new Vector3(Random.Range(-80, 80), Random.Range(-80, 80), 0);
                    GTween.To(fire.position, targetPos, 0.7f).OnUpdate((tween) =>
                    {
                        fire.position = tween.value.vec3;
                    }).OnComplete(() =>
                    {
                        fire.visible = false;
                        PlayerPrefs.SetString(btn.name, btn.GetChild("level").text + "#" + 1);
                        ((MainMergeItem)btn).OnSetFire(true);
                        RaycastHit hit;
                        var screenPos = GRoot.inst.LocalToGlobal(targetPos);
                        // Converts the landing point to Unity screen space and casts a ray into
                        // the battle scene; the deployment is sent to InputManager only when the
                        // ray hits something.
                        screenPos.y = Screen.height - screenPos.y;
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hit))
                        {
                            Debug.Log("自动上阵===" + hit.point);
                            // The direction runs from the slot to the landing point, with UI x/y
                            // mapped onto world x/z.
                            Vector3 dir = new Vector3(targetPos.x, 0, targetPos.y) - new Vector3(btn.position.x, 0, btn.position.y);
                            InputManager.Instance.OnAutoFire(hit.point, dir, btn.GetChild("level").text);
                        }
                    });

                    break;
                }
            }

            GTween.DelayedCall(2f).OnComplete(() =>
            {
                isAutoFire = true;
            });
        }
    }
    //自动合成
    private void OnAutoMerge()
    {
        if (isAutoComplete)
        {
            // One auto pass also tries to deploy a top before merging.
            OnAutoFire();
            isAutoComplete = false;
            GButton fireBtn = null;
            GButton mergerBtn = null;
            // Scans all ordered pairs and keeps the last equal non-empty pair. Example: levels
            // [2,0,2,3,3] end with i=4, j=3, so slot 4 flies into slot 3.
            for (int i = 0; i < merger_list.numItems; i++)
                for (int j = 0; j < merger_list.numItems; j++)
                {
                    GButton btn1 = merger_list.GetChildAt(i).asButton;
                    GButton btn2 = merger_list.GetChildAt(j).asButton;
                    if (btn1.GetChild("level").text == btn2.GetChild("level").text && btn1.GetChild("level").text != "0" && i != j)
                    {
                        fireBtn = btn1;
                        mergerBtn = btn2;
                    }
                }
            // No pair, or a pair already at max level, reopens the gate at once so the next frame
            // scans again.
            if (fireBtn == null || mergerBtn == null || int.Parse(mergerBtn.GetChild("level").text) >= DataManager.TUOLUO_MAX_LEVEL)
            {
                isAutoComplete = true;
                return;
            }
            GLoader auto_icon = contentPane.GetChild("auto_icon").asLoader;
            auto_icon.visible = true;
            auto_icon.url = fireBtn.icon;
            fireBtn.GetChild("icon").alpha = 0.4f;
            auto_icon.position = merger_list.position + fireBtn.position + new Vector3(80, 50, 0);
            Vector3 targetPos = merger_list.position + mergerBtn.position + new Vector3(80, 50, 0);
            GTween.To(auto_icon.position, targetPos, 0.7f).OnUpdate((tween) =>
            {//起始点、终点、持续时间
                auto_icon.position = tween.value.vec3;
            }).OnComplete(() =>
            {
                auto_icon.visible = false;
                // The target rises one level and is saved undeployed; the source slot is then
                // cleared.
                int next_level = int.Parse(mergerBtn.GetChild("level").text) + 1;
                mergerBtn.GetChild("level").text = next_level.ToString();
                mergerBtn.icon = ResAddress.TL_icon + next_level;
                PlayerPrefs.SetString(mergerBtn.name, next_level + "#0");
                //设置为空
                DelBtnInfo(fireBtn);
                OnUpdateMax(next_level);
                GGraph effect = mergerBtn.GetChild("effect").asGraph;
                GameObject hecheng = Object.Instantiate(Resources.Load<GameObject>(ResPath.hecheng));
                GoWrapper goWrapper = new GoWrapper(hecheng);
                goWrapper.gameObject.transform.localScale = Vector3.one * 60;
                effect.SetNativeObject(goWrapper);
                Object.Destroy(goWrapper.gameObject, 2f);
                OnDataHeCheng();
                NAudioClip audioClip = (NAudioClip)UIPackage.GetItemAssetByURL("ui://AudioClips/mergeClip");
                GRoot.inst.PlayOneShotSound(audioClip.nativeClip);
            });
            // The 1 s cooldown outlasts the 0.7 s flight, so the next scan sees this merge already
            // written.
            GTween.DelayedCall(1f).OnComplete(() =>
            {
                isAutoComplete = true;
            });
        }
    }


    protected override void OnHide()
    {
        // Removes the listener only when the event table still has the entry.
        if (Messenger.eventTable.ContainsKey(DataEvents.Event_IsFire))
            Messenger.RemoveListener(DataEvents.Event_IsFire, OnFinishFire);

    }
}
