/*
 * Drives a player spinner launched by InputManager. On Start it tags itself, broadcasts the fire
 * event, attaches a trail, computes its gold reward from its base Income and schedules its own
 * destruction after DataManager.JUMP_MONEY_TIME. It moves and bounces like BossItem. Each hit
 * against another "TuoLuo"-tagged object spawns sparks and a floating "+gold" label, whose tween
 * credits MainPanel when it finishes. When disabled, it lowers InputManager.fireNumber, clamped at
 * zero.
 */
using UnityEngine;
using FairyGUI;

public class TuoLuoItem : MonoBehaviour
{
    public Vector3 Direction;
    public int drag_level;
    public float Speed { get; set; }// 设置速度
    public float down_time;

    private float t_sin=0;
    private RaycastHit hit;

    public int tuoluoId;
    private int gold;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.tag = "TuoLuo";
        Messenger.Broadcast(DataEvents.Event_IsFire);
        GameObject game_tuowei = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.wofang_tuowei));
        game_tuowei.transform.SetParent(transform);
        game_tuowei.transform.localPosition = Vector3.zero;
        // The reward is five times Income, so an Income of 4 gives +20 per hit. tuoluoId is
        // already set by this point, because InputManager assigns it right after Instantiate and
        // Start runs later.
        gold = DataManager.cgf_tuoluobase[tuoluoId].Income*5;
        Destroy(gameObject, DataManager.JUMP_MONEY_TIME);
    }
    private void OnShowAddGold()
    {
        var gcom_addgold = UIPackage.CreateObject("MainUI", "addgold").asCom;
        GRoot.inst.AddChild(gcom_addgold);
        DataManager.OnVibrate();
        gcom_addgold.GetChild("title").text = "+"+gold;
        var pos = Camera.main.WorldToScreenPoint(transform.position);
        pos.y = Screen.height - pos.y;
        Vector2 v = GRoot.inst.GlobalToLocal(pos);
        gcom_addgold.position = v + new Vector2(-gcom_addgold.actualWidth / 2, -gcom_addgold.height / 2 - 100);


        // The label rises 200 units over 1 second, and gold is credited only when the tween
        // completes.
        GTween.To(gcom_addgold.position, gcom_addgold.position + new Vector3(0f, -200, 0), 1)
            .OnUpdate((GTweener tweener)=> {
                gcom_addgold.position = tweener.value.vec2;
            })
            .OnComplete(() => {
                MainPanel.Instace.OnGetGold(gold);
                gcom_addgold.Dispose();
            });
    }
    private void OnDisable()
    {
        InputManager.Instance.fireNumber--;
        // The clamp keeps the shared counter from going below zero.
        if (InputManager.Instance.fireNumber <= 0)
            InputManager.Instance.fireNumber = 0;
        Debug.Log("deleye====="+ InputManager.Instance.fireNumber);
    }
    // Update is called once per frame
    void FixedUpdate()
    {
        t_sin += Time.deltaTime;
        var pos = Direction.normalized * Time.deltaTime * Speed * 20 * Mathf.Sin(t_sin);
        pos.y = 0;
        transform.position += pos; // 每次移动增加的距离
        transform.Rotate(new Vector3(0, Time.deltaTime*800, 0));

    }

    private void OnCollisionEnter(Collision other)
    {

        if (other.collider.name != "Cube")
        {
            if (Physics.Raycast(transform.position, Direction, out hit))
            {
                Direction = Vector3.Reflect(Direction, hit.normal);//反射
                GameManager.Instance.audioSourceManager.OnPlayClip(ResPath.clip_tlzj);
            }
            // The boss also tags itself "TuoLuo", so hitting the boss pays gold as well.
            if (other.collider.tag == "TuoLuo")
            {
                GameObject huohua_parent = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.pengzhuang_huohua));

                huohua_parent.transform.position = other.contacts[0].point;
                Destroy(huohua_parent, 1);
                OnShowAddGold();
            }
        }
    }
}
