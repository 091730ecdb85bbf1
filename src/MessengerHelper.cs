/*
 * Keeps a persistent object whose disabling calls Messenger.Cleanup.
 */
using UnityEngine;


public sealed class MessengerHelper : MonoBehaviour 
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
