using UnityEngine;

public class StartGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // After 0.2 s, data is loaded and GameManager created only if none exists yet.
        Invoke("OnWaitGame", 0.2f);
    }
    void OnWaitGame()
    {
        if (GameManager.Instance == null)
        {
            DataManager.OnInitData();
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/GameManager"));
        }

    }
}
