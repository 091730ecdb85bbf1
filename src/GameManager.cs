/*
 * A persistent singleton that sets up global UI and audio once. The first instance survives scene
 * loads and initialises haptics, the FairyGUI packages, content scaling and the button sound, then
 * builds the UIManager and the AudioSourceManager. Any later instance destroys itself in Awake
 * before reaching that setup.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;

public class GameManager : MonoBehaviour {

    private static GameManager _instance;
    public static GameManager Instance {
        get {
            return _instance;
        }
        set {
            _instance = value;
        }
    }

    [HideInInspector]
    public bool isInGame = false;

    // 内部变量
    UIManager currentUiManager;
    [UnityEngine.Serialization.FormerlySerializedAs("_audioSourceManager")]
    public AudioSourceManager audioSourceManager;

    public AudioSource audioSource;
    public AudioClip[] AudioClips;

    void Awake () {
       
        //单例操作
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            //初始化震动
            MMVibrationManager.iOSInitializeHaptics();
        } else {
            Destroy(gameObject);
            // The return is needed because Destroy takes effect at the end of the frame; without
            // it, a duplicate would rebuild UI and audio first.
            return;
        }
        //FairyGUI跨平台资源运用，比如，头像、里程碑、英雄图片等
        FairyGUI.UIPackage.AddPackage("UI/Res_Common");
        FairyGUI.UIPackage.AddPackage("UI/AudioClips");
        //FairyGUI, 在不同分辨率下自动适应大小
        FairyGUI.GRoot.inst.SetContentScaleFactor(1080, 1920, FairyGUI.UIContentScaler.ScreenMatchMode.MatchWidthOrHeight);
        //设置组件点击的音频
        FairyGUI.UIConfig.buttonSound = (FairyGUI.NAudioClip)FairyGUI.UIPackage.GetItemAssetByURL("ui://AudioClips/Button");
        FairyGUI.Stage.inst.soundVolume = 0.3f;
        if (currentUiManager == null) {
            currentUiManager = new UIManager();
            currentUiManager.MainUIManager();
        }

        if (audioSourceManager == null) {
            // AudioSourceManager reads audioSource from this object, so audioSource must be
            // assigned before the manager is built and ChangeBGM plays AudioClips[0].
            audioSource = GetComponent<AudioSource>();
            audioSourceManager = new AudioSourceManager(this);
            audioSourceManager.ChangeBGM();
            audioSourceManager.ChangeVolume(40);
        }

    }

}
