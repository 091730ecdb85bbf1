/*
 * Turns mouse or touch drags into spinner launches and spawns the boss for the current level. On
 * press it records the ground point under the pointer. On release over the "Cube" floor, it
 * launches a spinner along the drag if MainPanel allows firing, MainPanel.isDragHave is set, and
 * fewer than DataManager.FIRE_NUMBER spinners are active. fireNumber counts active spinners: it
 * rises here and in OnAutoFire, and TuoLuoItem and BossItem lower it when disabled. boss_game
 * holds the live boss, so OnBossTuoLuo spawns one only when none exists.
 */
using System;
using UnityEngine;
using FairyGUI;

//玩家按键方向、位置、预制体传递，增加与挡板碰撞模式
public class InputManager : MonoBehaviour
{
    public static InputManager Instance;
    private Vector3 startPosition;
    private Ray ray;
    private RaycastHit hit;

    private float down_time;
    private Vector3 down_pos;

    public string drag_level;


    public GameObject boss_game;

    // 发射数量
    public int fireNumber = 0;

    void Awake(){
        if(Instance == null){
            // Only the first instance is stored; later instances stay active but cannot be reached
            // through Instance.
            Instance = this;
        }
    }

    private void Start(){
        OnBossTuoLuo();

    }


    private void Update(){
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Input.GetMouseButtonDown(0)){//是否点击或者触摸屏幕开始游戏
           if (Physics.Raycast(ray, out hit)){//射线判断点击距离发射点距离
                // If the press hits no collider, startPosition keeps its previous value; Y is
                // zeroed so the drag lies in the ground plane.
                startPosition = hit.point;
                startPosition.y = 0;
            }

        }else if (Input.GetMouseButtonUp(0) ){
            if (MainPanel.Instace.isCheckFire() && fireNumber < DataManager.FIRE_NUMBER)
            {
                //在玩法区域随机点击发射 产生多个预制体
                if (Physics.Raycast(ray, out hit) && hit.transform.name == "Cube" && MainPanel.isDragHave)
                {
                    Debug.Log("<color=red>上阵============</color>"+ fireNumber);
                    //执行点击操作，填充预设物体
                    Vector3 endPosition = hit.point;
                    endPosition.y = 0;
                    // Start minus end is negated below, so the spinner flies in the drag
                    // direction: dragging from (0,0,0) to (1,0,0) gives movement (-1,0,0) and
                    // Direction (1,0,0).
                    Vector3 movement = startPosition - endPosition;//获取拖拽产生的位移
                    movement.y = 0;
                    // Drags of 0.15 units or less launch nothing, but isDragHave is still cleared
                    // below, so the selection is used up either way.
                    if (Vector3.Distance(movement, Vector3.zero) > 0.15f)
                    {
                        fireNumber++;
                        // drag_level must be a numeric string: it names the prefab and becomes
                        // tuoluoId as level plus 1000, so "3" gives 1003; a non-number makes
                        // int.Parse throw.
                        GameObject tuoluo = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.tuoluoPath + drag_level));
                        // The spinner spawns at the release point, not the press point.
                        tuoluo.transform.localPosition = hit.point;
                        tuoluo.GetComponent<TuoLuoItem>().Speed = 0.1f; //子弹的速度
                        tuoluo.GetComponent<TuoLuoItem>().Direction = -movement.normalized;
                        tuoluo.GetComponent<TuoLuoItem>().tuoluoId = int.Parse(drag_level)+1000;

                    }
                        MainPanel.isDragHave = false;
                }
            }

  
        }

    }
    //发射一个拖螺
    public void OnAutoFire(Vector3 pos, Vector3 movement, string level)
    {
        if (fireNumber < DataManager.FIRE_NUMBER)
        {
            //执行点击操作，填充预设物体
            Vector3 endPosition = pos;
            endPosition.y = 0;
            fireNumber++;
            GameObject tuoluo = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.tuoluoPath + level));
            tuoluo.transform.localPosition =endPosition;
            tuoluo.GetComponent<TuoLuoItem>().Speed = 0.1f; //子弹的速度
            // Unlike in Update, the given movement is used as it is, not negated.
            tuoluo.GetComponent<TuoLuoItem>().Direction =movement.normalized;
            tuoluo.GetComponent<TuoLuoItem>().tuoluoId =int.Parse(level)+1000;

        }
    }

    //boss关卡
    public void OnBossTuoLuo()
    {
        if (boss_game == null)
        {
            int bossId = PlayerPrefs.GetInt(DataEvents.Data_boss_level);
            // Levels up to 1000 use their own boss data, and later levels pick a random id from
            // 200 to 799 for the prefab name; total health still comes from the real level id.
            int bossDataId = (bossId <= 1000 ? bossId : UnityEngine.Random.Range(200, 800));

            string tuoluoName = DataManager.cfg_bossdata[bossDataId].Name;
            PlayerPrefs.SetFloat(DataEvents.Data_boss_blood, DataManager.OnGetBossTotalBlood(bossId));
            boss_game = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.bossPath + tuoluoName));
            boss_game.transform.localPosition = Vector3.zero;
            // Because Direction is set to the negated movement, normalised, the boss heads from
            // the origin toward a random point in a 20 by 20 square.
            Vector3 movement = Vector3.zero - new Vector3(UnityEngine.Random.Range(-10f, 10f), 0, UnityEngine.Random.Range(-10f, 10f));

            boss_game.AddComponent<BossItem>();
            boss_game.AddComponent<Rigidbody>();
            boss_game.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX
                   | RigidbodyConstraints.FreezeRotationZ;
            boss_game.AddComponent<SphereCollider>();
            boss_game.GetComponent<SphereCollider>().radius = 0.1f;
            boss_game.GetComponent<SphereCollider>().center = new Vector3(0, 0.1f, 0);
            // Speed and Direction are only set after 2.5 s, so until then the boss sits still at
            // the origin.
            GTween.DelayedCall(2.5f).OnComplete(()=> {
                boss_game.GetComponent<BossItem>().Speed = 0.1f; //子弹的速度
                boss_game.GetComponent<BossItem>().Direction = -movement.normalized;
                MainPanel.Instace.OnUpdataBossBlood(0);
            });

        }
    }

}
