// Stand-in for the SteamManager script that comes with Steamworks.NET (global namespace). As the real one, it makes
// itself the first time it is asked (a "SteamManager" object kept across scenes), starts the Steam API (here the
// stand-in of Steamworks.cs: started when the setting WANBA_STEAM_USER_ID gives a user id, so without settings Steam
// stays off), runs SteamAPI.RunCallbacks every frame on the main thread and shuts the API down when destroyed.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;
    bool m_bInitialized;

    protected static SteamManager Instance
    {
        get { return s_instance == null ? new GameObject("SteamManager").AddComponent<SteamManager>() : s_instance; }
    }

    public static bool Initialized { get { return Instance.m_bInitialized; } }

    void Awake()
    {
        if (s_instance != null) { Destroy(gameObject); return; }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
    }

    void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
        if (m_bInitialized) SteamAPI.Shutdown();
    }

    void Update()
    {
        if (m_bInitialized) SteamAPI.RunCallbacks();
    }
}
