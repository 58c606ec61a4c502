/*
 * Boots the game: a persistent launcher sets up the SDK manager and clears the asset bundle cache
 * when needed. On Android it may wait for expansion (OBB) files, and it then instantiates the
 * loading window. Start either calls ShowLoading directly or passes it as the callback of
 * InitGoogleOBBResources. ShowLoading either goes straight to the loading view or runs a splash
 * chain: _fade coroutines, Invoke timers on shan1 and shan2, and a final _delay that adds
 * LauncherLoading. The splash objects, their RawImages and the window are shared fields that this
 * chain uses in that order.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Logic;

public class Launcher : MonoBehaviour
{
    public enum LogLevelShow
    {
        All,
        Debug,
        Info,
        Warning,
        Error,
        Off,
    }

    /// <summary>
    /// Assigned in Awake to the launcher that woke most recently.
    /// </summary>
    [System.NonSerialized]
    public static Launcher Inst;

    [Tooltip("是否使用AssetBundle加载资源")]
    public bool UsedAssetBundle;

    [Space(10)]
    public LogLevelShow LogLevel;



    [Space(10)]
    [Tooltip("是否托管")]
    public bool IsTuoGuan;
    [Tooltip(" 是否走SDK")]
    public bool IsSDK;
    [Tooltip("是否显示引导")]
    public bool IsShowTeach;
    [Tooltip("丢弃发送封包")]
    public bool IsDropSend = false;
    [Tooltip("丢弃接收封包")]
    public bool IsDropRecv = false;

    //在此控制游戏发布的情况
    public bool DebugMode = true;

    [Tooltip("只输出包含字符串的打印")]
    public string LogFilter = string.Empty;

    [Tooltip("是否开启充值功能，不勾选则通过后台直接充值")]
    public bool IsRechargeBySDK = false;
    [Tooltip("是否开启充值功能")]
    public bool IsOpenRecharge = true;

    [Tooltip("使用本地DLL")]
    public bool IsNativeDll = false;

    [Tooltip("开放AR")]
    public bool IsCloseAR = false;
    [Tooltip(" 是否显示FPS")]
    public bool IsShowFPS = false;

    [Tooltip("战斗兵力倍数调试")]
    public int TroopMultiple = 1;

    public bool ShowSplash;

    [Tooltip("监修功能")]
    public bool IsJianXiu;

    [SerializeField]
    public string releaseDate = string.Empty;
    public bool UseOBB = true;

    private GameObject splash;
    private GameObject splash2;
    private RawImage _img;
    private RawImage _img2;

    delegate void CallBack();


    void Awake()
    {
        // Start calls SDKManager.Inst, so the SDK manager object is created in Awake, which runs
        // before Start.
        Inst = this;
        // Keeps the launcher alive across scene loads, along with the loading window that
        // ShowLoading later parents under it.
        DontDestroyOnLoad(this);

        gameObject.AddComponent<DynamicFontTextureRebuildTracker>();

        //处理AOR
        GameObject AorUiSysGo = GameObject.Find("__AorUISystem");
        // The object is only hidden, not destroyed, and only when one with exactly that name
        // exists in the scene.
        if (AorUiSysGo != null)
        {
            AorUiSysGo.SetActive(false);
        }

        //SDK管理器
        new GameObject("AndroidSDKManager").AddComponent<SDKManager>();
    }

    /// <summary>
    /// The instantiated loading window; assigned in ShowLoading and used again by shan2 to show its
    /// loading panel.
    /// </summary>
    GameObject win;

    void Start()
    {
        // In the editor the SDK is always turned off, and with asset bundles the download cache is
        // cleared on every run.
        if (Application.platform == RuntimePlatform.OSXEditor || 
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            IsSDK = false;
            if (UsedAssetBundle)
            {
                Caching.CleanCache();
            }
        }
        else if (UsedAssetBundle)
        {
            // On a device the cache is cleared only when the stored release date differs from
            // releaseDate. The new value is then saved, so later launches with the same value keep
            // their cached bundles.
            string date = PlayerPrefs.GetString("releaseDate");
            if (date != releaseDate)
            {
                Caching.CleanCache();
                PlayerPrefs.SetString("releaseDate", releaseDate);
                PlayerPrefs.Save();
            }
        }
        SDKManager.Inst.SendMsg("gameStepInfo", (-1995).ToString());
        // With UseOBB, ShowLoading runs only when InitGoogleOBBResources calls it back.
        if (UseOBB)
        {
            InitGoogleOBBResources(ShowLoading);
        }
        else
        {
            ShowLoading();
        }
    }

    void ShowLoading()
    {
        // The loaded prefab reference is replaced by its instance, and parenting it under the
        // launcher keeps it across scene loads.
        win = Resources.Load("Launcher/Loading") as GameObject;
        win = Instantiate(win) as GameObject;
        win.name = "LauncherLoading";
        win.transform.SetParent(transform);
        splash = win.transform.Find("Canvas/splash").gameObject;
        splash2 = win.transform.Find("Canvas/splash2").gameObject;

        // Without the SDK and without ShowSplash, the splash images stay hidden and the loading
        // panel and LauncherLoading start at once.
        if (!IsSDK && !ShowSplash)
        {
            splash.gameObject.SetActive(false);
            splash2.gameObject.SetActive(false);
            _img = splash.GetComponent<RawImage>();
            _img = null;
            _img2 = splash2.GetComponent<RawImage>();
            _img2 = null;
            win.AddComponent<LauncherLoading>();
            win.transform.Find("Canvas/loading").gameObject.SetActive(true);
            return;
        }
        else
        {
            // Both images start fully transparent, so the first fade raises alpha from 0 to 1;
            // over 0.5s that is a speed of 2 per second.
            _img = splash.GetComponent<RawImage>();
            _img2 = splash2.GetComponent<RawImage>();
            Color _color = _img.color;
            _color.a = 0;
            _img.color = _color;
            _color = _img2.color;
            _color.a = 0;
            _img2.color = _color;

            splash.gameObject.SetActive(true);
            splash2.gameObject.SetActive(false);

            // Sequence: image 1 fades in over 0.5s, holds 2s, fades out; then image 2 does the
            // same; then a 1s pause before loading. That is about 7s in total, plus frame
            // overshoot.
            StartCoroutine(_fade(_img, 1f, 0.5f, () =>
            {
                Invoke("shan1", 2f);
            }));
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming this method breaks the splash sequence without a
    /// compile error.
    /// </summary>
    void shan1()
    {
        StartCoroutine(_fade(_img, 0f, 0.5f, () =>
        {
            // Image 2 is activated only after image 1 has faded out, so the two never show
            // together.
            splash.gameObject.SetActive(false);
            splash2.gameObject.SetActive(true);
            StartCoroutine(_fade(_img2, 1f, 0.5f, () =>
            {
                Invoke("shan2", 2f);
            }));
        }));
    }

    /// <summary>
    /// Last timed step of the splash chain, reached only through Invoke from shan1's callback.
    /// </summary>
    void shan2()
    {
        StartCoroutine(_fade(_img2, 0f, 0.5f, () =>
        {
            splash.gameObject.SetActive(false);
            splash2.gameObject.SetActive(false);
            StartCoroutine(_delay(1f, () =>
            {
                // After the 1s pause, the loading panel and LauncherLoading are set up as in
                // ShowLoading's no-splash branch.
                _img = null;
                _img2 = null;
                splash.gameObject.SetActive(false);
                splash2.gameObject.SetActive(false);
                win.transform.Find("Canvas/loading").gameObject.SetActive(true);
                win.AddComponent<LauncherLoading>();
                // Stops every coroutine still running on this launcher, ending the splash chain.
                StopAllCoroutines();
            }));
        }));
    }
    
    void InitGoogleOBBResources(CallBack callBack)
    {
        // Off Android there are no expansion files to check, so the callback runs at once.
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            callBack();
            return;
        }

        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            Debug.LogError("External storage is not available!");
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

            // Logs only the part of each path after the expansion directory, or NOT AVAILABLE when
            // that file was not found.
            Debug.LogError("Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)));
            Debug.LogError("Patch = ..." + (patchPath == null ? " NOT AVAILABLE" : patchPath.Substring(expPath.Length)));

            // With neither the main nor the patch file present, the callback waits for the SDK
            // manager's OBB_SUCCESS event, and the handler is added before FetchOBB starts. If
            // either file exists, loading continues at once.
            if (mainPath == null && patchPath == null)
            {
                SDKManager.Inst.AddEvent(eSDKMngEvent.OBB_SUCCESS, (args) =>
                {
                    callBack();
                }, true, false);
                GooglePlayDownloader.FetchOBB();
            }
            else
            {
                callBack();
            }
        }
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then runs action if it is not null.
    /// </summary>
    IEnumerator _delay(float second, Action action)
    {
        yield return new WaitForSeconds(second);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Moves the image's alpha toward alphaValue at a fixed speed per second and calls onComplete
    /// once the target is reached or passed.
    /// </summary>
    IEnumerator _fade(RawImage image, float alphaValue, float duration, Action onComplete)
    {
        float _alpha = image.color.a;
        // Records whether alpha rises (1) or falls (-1), so the stop test compares in the right
        // direction.
        int _direction = _alpha < alphaValue ? 1 : -1;
        // Signed change per second: from 1 to 0 over 0.5s it is -2, so a 60 fps frame of about
        // 0.0167s lowers alpha by about 0.033.
        float _speed = duration == 0 ? float.MaxValue : (alphaValue - _alpha) / duration;

        while (true)
        {
            // Waits one frame before each check, so even a fade that is already at its target
            // completes one frame later.
            yield return null;
            if (_direction == 1)
            {
                if (_alpha >= alphaValue)
                {
                    if (onComplete != null)
                        onComplete();
                    yield break;
                }
            }
            else if (_direction == -1)
            {
                if (_alpha <= alphaValue)
                {
                    if (onComplete != null)
                        onComplete();
                    yield break;
                }
            }
            else
            {
                if (onComplete != null)
                    onComplete();
                yield break;
            }

            // Re-reads the current alpha every frame, so changes made elsewhere are picked up; the
            // last step can overshoot the target.
            _alpha = image.color.a;
            _alpha += Time.deltaTime * _speed;

            Color _color = image.color;
            _color.a = _alpha;

            image.color = _color;
        }
    }
}
