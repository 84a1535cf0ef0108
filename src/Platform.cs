/*
 * Holds static game-wide flags and lazily resolves the platform service: Current reuses a
 * SteamPlatform found in the scene or creates a persistent object carrying one, and Initialize
 * sets the frame rate and initializes that service once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Platform : MonoBehaviour {
    public static IPlatform _platform;
    public static string nextLevel;

    public static bool firstRun = true;
    public static bool isPaused = false;
    public static string previousScene = string.Empty;

    public static bool mouseIsHiden = false;

    private static bool _platformInitialized = false;


    public static bool IsExist()
    {
        return _platform != null;
    }

    public static IPlatform Current
    {
        get
        {
            // The lookup runs only while _platform is null; afterwards the same instance is
            // returned.
            if (_platform == null)
            {
                _platform = (SteamPlatform)FindObjectOfType(typeof(SteamPlatform));
                if (_platform == null)
                {
                    _platform = CreatePlatform();
                }
            }
            return _platform;
        }
    }

    private static IPlatform CreatePlatform()
    {
        GameObject platform = new GameObject();
        platform.name = "Platform";
        DontDestroyOnLoad(platform);

        return platform.AddComponent<SteamPlatform>();
    }

    public static void Initialize()
    {
        // The flag makes repeat calls no-ops, so the platform's Initialize runs at most once per
        // run.
        if (!_platformInitialized)
        {
            Application.targetFrameRate = 60;
            _platformInitialized = true;
            Current.Initialize(null);
        }
    }

    public static bool MultiTouchEnabled
    {
        get
        {
            return false;
        }
    }
}
