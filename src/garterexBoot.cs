/*
 * Boots the game from an object that persists across scene loads. Awake stores the instance that
 * every static property reads, so those properties work only after Awake. The Start coroutine runs
 * an optional login, then platform boot and exhibition-mode parsing from the command line. It then
 * loads asset bundles while showing a percentage on the boot text. When the bundles are ready it
 * instantiates prefix groups -1 and 0 under itself and loads scene 1. When a scene named Game
 * arrives, group 1 is instantiated and the boot camera and text give way to the main canvas.
 */
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using  UnityEngine.SocialPlatforms;
using  UnityEngine.Serialization;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class garterexBoot : MonoBehaviour
{
    bool               exhibitionOn;
    int                exhibitionMatchCount;
    public garterexBootConfig config;
    public static garterexBootConfig Config
    {
        get { return instance.config; }
    }

    public static int ExhibitionMatchCount
    {
        get { return instance.exhibitionMatchCount; }
    }

    public static bool ExhibitionModeOn
    {
        get { return instance.exhibitionOn; }
    }

    public TextMesh BootText;
    public Camera BootCamera;

    static garterexBoot instance;
    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        garterexMultiPlatformManager.Awake();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        garterexAudio.LoadBanks();

        //关闭所有根Canvas 编辑器运行时也关闭 防止没打开login窗口玩家点怪
        garterexFixResolutionCanvas.Instance.gameObject.SetActive(false);
        BootCamera.gameObject.SetActive(true);
        BootText.gameObject.SetActive(true);
        garterexLogin.Instance.gameObject.SetActive(false);
        if( Config.Login )
        {
            garterexLogin.Instance.gameObject.SetActive( true );
            garterexLogin.Instance.StartLogin( BootText );
            while( !garterexLogin.Instance.Finished ) yield return null;
            garterexLogin.Instance.gameObject.SetActive( false );
        }

        garterexMultiPlatformManager.Boot();

        int exhibitionMatchCount;
        exhibitionOn = ParseExhibitionMatchCountIfNeeded( out exhibitionMatchCount );
        this.exhibitionMatchCount = exhibitionMatchCount;
        // Exhibition mode preselects the free versus menu entry and sets SkipMenu.
        if( exhibitionOn )
        {
            CurrentMenuIndex = MenuIndex.VersusFree;
            SkipMenu = true;
        }

        garterexAssetBundleManager.Instance.LoadAll();

        while( !garterexAssetBundleManager.Instance.Inited )
        {
            var ratio01 = garterexAssetBundleManager.Instance.LoadAllObjProgress01;
            var ratio = ratio01 * 100;
            // The "{0:0}" format rounds to a whole number, so a progress of 0.456 shows as "46%".
            BootText.text = string.Format( "{0:0}%", ratio );
            yield return null;
        }

        {
            garterexAssetBundleManager.Instance.InstantiateByPrefix(-1, instance.transform);
            garterexAssetBundleManager.Instance.InstantiateByPrefix(0, instance.transform);
        }

        // Subscribes before LoadScene so the callback sees the Game scene, and the handler stays
        // registered for later loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(1);
    }

    static bool ParseExhibitionMatchCountIfNeeded(out int exhibitionMatchCount)
    {
        // Returns true only when +exhibition_mode is followed by an integer. For example,
        // "+exhibition_mode 3" gives a count of 3, while a missing or non-numeric value leaves 0
        // and returns false.
        exhibitionMatchCount = 0;
        string arg;
        int count;
        bool exhibition = TryGetCommandLineArg("+exhibition_mode", out arg);
        if( exhibition
            && !string.IsNullOrEmpty(arg)
            && int.TryParse(arg, out count) )
        {
            Debug.LogError("get +exhibition_mode : " +arg);
            exhibitionMatchCount = count;
            return true;
        }
        return false;
    }

    public static bool TryGetCommandLineArg(string key, out string args)
    {
        var foundKey = false;
        args = "";
        var argv = Environment.GetCommandLineArgs();
        // Scans every argument, so if the key repeats, the value after the latest occurrence that
        // has one wins. A key at the very end still returns true.
        for( var i = 0; i < argv.Length; i++ )
        {
            if( argv[i] == key )
            {
                foundKey = true;
                if( argv.Length > i + 1 )
                {
                    args = argv[i + 1];
                }
            }
        }
        return foundKey;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if( scene.name == "Game" )
        {
            garterexAssetBundleManager.Instance.InstantiateByPrefix(1, null);
            BootCamera.gameObject.SetActive(false);
            BootText.gameObject.SetActive(false);
            garterexFixResolutionCanvas.Instance.gameObject.SetActive( true );
        }
    }

    public static bool SplashComplete
    {
        get { return instance.splashComplete; }
        set { instance.splashComplete = value; }
    }

    public static bool SkipMenu
    {
        get { return instance.skipMenu; }
        set { instance.skipMenu = value; }
    }

    public static MenuIndex CurrentMenuIndex
    {
        get { return instance.currentMenuIndex; }
        set { instance.currentMenuIndex = value; }
    }

    public static GameModeType CurrentGameModeType
    {
        get { return instance.gameModeType; }
        set { instance.gameModeType = value; }
    }

    bool splashComplete;
    bool skipMenu;
    /// <summary>
    /// Defaults to VersusFree, the same entry the exhibition preset selects.
    /// </summary>
    MenuIndex currentMenuIndex = MenuIndex.VersusFree;
    GameModeType gameModeType;
}
