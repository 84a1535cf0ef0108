// Stand-in for Steamworks.NET's SteamManager component: on first use it brings the Steam stand-in up on a
// GameObject of its own, kept across scene loads, runs Steam's callbacks each Update and shuts Steam down with it.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;
    bool m_bInitialized;

    public static bool Initialized {
        get {
            if (!s_instance) {
                GameObject gameObject = new GameObject("SteamManager");
                DontDestroyOnLoad(gameObject);
                s_instance = gameObject.AddComponent<SteamManager>();
            }
            return s_instance.m_bInitialized;
        }
    }

    void Awake() {
        m_bInitialized = SteamAPI.Init();
    }

    void Update() {
        SteamAPI.RunCallbacks();
    }

    void OnDestroy() {
        if (m_bInitialized) SteamAPI.Shutdown();
    }
}
