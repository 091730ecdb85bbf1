/*
 * Drives the boss spinner that InputManager.OnBossTuoLuo spawns. The boss spins, moves along
 * Direction at a sine-scaled speed, bounces off every collider not named "Cube", and keeps a
 * FairyGUI health bar positioned above it. Boss health is kept in PlayerPrefs under
 * DataEvents.Data_boss_blood. Each hit from a "TuoLuo"-tagged object passes that object's base
 * Attack to MainPanel, and once the stored health is below zero the boss plays a death effect and
 * destroys itself. When disabled, it clears InputManager.boss_game, disposes the bar and
 * decrements fireNumber.
 */
using UnityEngine;
using FairyGUI;

public class BossItem : MonoBehaviour
{
    public Vector3 Direction;
    public int drag_level;
    public float Speed { get; set; }// 设置速度
    public float down_time;

    private float t_sin=0;
    private RaycastHit hit;
    private GComponent gcom_bar;
    // Start is called before the first frame update
    void Start()
    {
        gameObject.tag = "TuoLuo";
        GameObject game_tuowei = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.boss_tuowei));
        game_tuowei.transform.SetParent(transform);
        game_tuowei.transform.localPosition = Vector3.zero;
        //血条显示 层叠过多会卡顿，所以使用固定添加，固定移除
        gcom_bar = UIPackage.CreateObject("MainUI", "bossbar").asProgress;
        GRoot.inst.AddChild(gcom_bar);
    }
    private void UpdateSetXY()
    {
        var pos = Camera.main.WorldToScreenPoint(transform.position);
        // Unity's screen Y grows upward while FairyGUI's grows downward, so Y is flipped before
        // the conversion.
        pos.y = Screen.height - pos.y;
        Vector2 v = GRoot.inst.GlobalToLocal(pos);
        // Centres the bar horizontally on the boss's screen point and raises it 150 UI units
        // above.
        gcom_bar.position = v + new Vector2(-gcom_bar.actualWidth / 2, -gcom_bar.height / 2 - 150);
        gcom_bar.asProgress.value = BarValue();
    }
    //获取当前血量和该关总血量计算
    private float BarValue()
    {
        int id = PlayerPrefs.GetInt(DataEvents.Data_boss_level);
        // Gives remaining health as a percentage: for example, 300 left of a 1200 total gives 25.
        return PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) / DataManager.OnGetBossTotalBlood(id) * 100;
    }
    private void OnDisable()
    {
        InputManager.Instance.boss_game=null;
        gcom_bar.Dispose();
        InputManager.Instance.fireNumber--;
    }
    // Update is called once per frame
    void FixedUpdate()
    {
        transform.Rotate(new Vector3(0, Time.deltaTime * 10, 0));
        t_sin += Time.deltaTime;
        // Speed is scaled by the sine of elapsed time, so the boss slows, reverses after about
        // 3.14 s and keeps oscillating; while Speed is still 0, before InputManager's 2.5 s
        // delayed call sets it to 0.1, the boss does not move.
        var pos = Direction.normalized * Time.deltaTime * Speed * 20 * Mathf.Sin(t_sin);
        pos.y = 0;
        transform.position += pos; // 每次移动增加的距离
        transform.Rotate(new Vector3(0, Time.deltaTime*600, 0),Space.Self);
        UpdateSetXY();
    }

    private void OnCollisionEnter(Collision other)
    {
        // Collisions with the floor object named "Cube" are ignored.
        if (other.collider.name != "Cube")
        {
            // The bounce normal comes from a raycast along the current Direction, not from the
            // contact point; if the ray hits nothing, Direction is left unchanged.
            if (Physics.Raycast(transform.position, Direction, out hit))
            {
                Direction = Vector3.Reflect(Direction, hit.normal);//反射
                GameManager.Instance.audioSourceManager.OnPlayClip(ResPath.clip_tlzj);
            }
            if (other.collider.tag == "TuoLuo")
            {
                //根据拖螺品质以及数量获取总伤害
                OnUpdateBlood(other);
                GameObject huohua_parent = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.pengzhuang_huohua));

                huohua_parent.transform.position = other.contacts[0].point;
                Destroy(huohua_parent, 1);
            }
        }
    }
    //更新血量
    public void OnUpdateBlood(Collision other)
    {
        // A boss already below zero is dying and takes no more hits.
        if (PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) < 0)
            return;
        int tuoluoId = other.gameObject.GetComponent<TuoLuoItem>().tuoluoId;
        MainPanel.Instace.OnUpdataBossBlood(DataManager.cgf_tuoluobase[tuoluoId].Attack);
        // Health is read again after the MainPanel call, so a hit that pushes it below zero
        // triggers death in the same collision.
        if (PlayerPrefs.GetFloat(DataEvents.Data_boss_blood) <0)
        {
            GameObject siwang = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.boss_siwang));
            siwang.transform.SetParent(transform);
            siwang.transform.localPosition=Vector3.zero;
            Destroy(siwang, 3);

            // The death effect is parented to the boss, so destroying the boss after 0.2 s also
            // removes the effect, before its own 3 s timer runs out.
            Destroy(gameObject, 0.2f);
        }
    }
}
