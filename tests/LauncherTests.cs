using System;
using System.IO;
using System.Linq;
using Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test starts Launcher as the engine does. The stand-in's world is static: one class.
public class LauncherTests
{
    static Launcher Launch(RuntimePlatform platform, Action<Launcher> scene)
    {
        PlayerLoop.Reset();
        Application.platform = platform;
        Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
        // The scene callback runs after Awake but before the first Update, so the values it sets
        // are in place before Start.
        scene(launcher);
        PlayerLoop.Update();
        return launcher;
    }

    static GameObject Find(string name) => Launcher.Inst.transform.Find("LauncherLoading/Canvas/" + name).gameObject;

    /// <summary>
    /// This checks for the component, not just the child object; if the child is missing, the
    /// null-conditional makes the result false.
    /// </summary>
    static bool Loaded => Launcher.Inst.transform.Find("LauncherLoading")?.gameObject.GetComponent<LauncherLoading>() != null;

    static string Shown(string image)
    {
        float a = Find(image).GetComponent<RawImage>().color.a;
        // An inactive image gives "". An active splash at alpha 0.5 gives "splash:~ ", and at
        // alpha 0 it gives "splash:0 ".
        return !Find(image).activeSelf ? "" : image + (a <= 0 ? ":0 " : a >= 1 ? ":1 " : ":~ ");
    }

    [Fact]
    public void AwakeSetsUpTheLauncher()
    {
        // The test uses no Launch, so only Awake has run. __AorUISystem is created first so that
        // it already exists when Launcher wakes.
        PlayerLoop.Reset();
        GameObject aor = new GameObject("__AorUISystem");
        Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
        Assert.Same(launcher, Launcher.Inst);
        Assert.NotNull(launcher.GetComponent<DynamicFontTextureRebuildTracker>());
        Assert.False(aor.activeSelf);
        Assert.NotNull(GameObject.Find("AndroidSDKManager").GetComponent<SDKManager>());
    }

    [Fact]
    public void CacheIsEmptiedByReleaseDateOrInTheEditor()
    {
        File.Delete("PlayerPrefs.txt");
        string bundle = Path.Combine(Directory.CreateDirectory("UnityCache").FullName, "bundle");
        Action<Launcher> scene = l => { l.UsedAssetBundle = true; l.releaseDate = "2026-12-01"; l.IsSDK = true; };
        File.WriteAllText(bundle, "");
        Launch(RuntimePlatform.LinuxPlayer, scene);
        Assert.False(File.Exists(bundle));

        // Reset drops the in-memory prefs, so this launch reads PlayerPrefs.txt as the first
        // launch left it. With the same release date, the bundle is expected to stay.
        File.WriteAllText(bundle, "");
        Launch(RuntimePlatform.LinuxPlayer, scene);
        Assert.True(File.Exists(bundle));

        // In the editor, the cache is expected to be emptied even with an unchanged date, and
        // IsSDK to end false although the scene set it true.
        Assert.False(Launch(RuntimePlatform.WindowsEditor, scene).IsSDK);
        Assert.False(File.Exists(bundle));
    }

    [Fact]
    public void WithoutSplashLoadingShowsAtOnce()
    {
        Launch(RuntimePlatform.LinuxPlayer, l => { l.IsSDK = false; l.ShowSplash = false; });
        Assert.Equal("", Shown("splash") + Shown("splash2"));
        Assert.True(Find("loading").activeSelf);
        Assert.True(Loaded);
    }

    [Fact]
    public void SplashFadesEachImageInAndOutBeforeLoading()
    {
        Launch(RuntimePlatform.LinuxPlayer, l => l.ShowSplash = true);
        string trace = "";
        int frames = 1;
        for (; !Loaded && frames < 600; frames++)
        {
            // PadRight turns an empty state into "-" so that a gap with nothing shown is recorded.
            // The EndsWith check keeps only changes, so each state appears once per run of frames.
            string shown = (Shown("splash") + Shown("splash2") + (Find("loading").activeSelf ? "loading " : "")).PadRight(1, '-');
            trace += trace.EndsWith(shown) ? "" : shown;
            PlayerLoop.Update();
        }
        Assert.Equal("splash:0 splash:~ splash:1 splash:~ splash:0 splash2:0 splash2:~ splash2:1 splash2:~ splash2:0 -", trace);
        // Loading is expected after 420 to 450 frames, which is 7 to 7.5 s.
        Assert.InRange(frames / 60f, 7f, 7.5f);
        Assert.True(Find("loading").activeSelf);
    }

    [Fact]
    public void ObbDecidesWhenTheLaunchGoesOn()
    {
        Launch(RuntimePlatform.LinuxPlayer, l => l.UseOBB = true);
        Assert.True(Loaded);

        string storage = Directory.CreateTempSubdirectory().FullName;
        string fetched = Path.Combine(storage, "Android", "obb", "main.1.obb");
        Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", storage);
        // The obb folder starts empty, so the stub's FetchOBB is expected to write main.1.obb and
        // send OBB_SUCCESS.
        Launch(RuntimePlatform.Android, l => l.UseOBB = true);
        Assert.True(File.Exists(fetched));
        Assert.True(Loaded);

        // The renamed file is main.1.2.obb. It still matches main.*.obb, so an OBB is found and no
        // new main.1.obb is fetched.
        File.Move(fetched, Path.ChangeExtension(fetched, "2.obb"));
        Launch(RuntimePlatform.Android, l => l.UseOBB = true);
        Assert.False(File.Exists(fetched));
        Assert.True(Loaded);

        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // This folder does not exist, so GetExpansionFilePath gives null. The stub's
        // Debug.LogError writes to the console captured above.
        Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", storage + "/none");
        Launch(RuntimePlatform.Android, l => l.UseOBB = true);
        PlayerLoop.Update();
        Assert.Contains("Error: External storage is not available!", log.ToString());
        Assert.False(Loaded);
    }

    [Fact]
    public void SdkEventsReachOnceAndFirstListenersInOrder()
    {
        Launch(RuntimePlatform.LinuxPlayer, l => { });
        string fired = "";
        SDKManager.Inst.AddEvent(eSDKMngEvent.OBB_SUCCESS, args => fired += "late" + args[0] + " ", false, false);
        SDKManager.Inst.AddEvent(eSDKMngEvent.OBB_SUCCESS, args => fired += "once ", true, false);
        SDKManager.Inst.AddEvent(eSDKMngEvent.OBB_SUCCESS, args => fired += "first ", false, true);
        AndroidSDK.SendEvent("OBB_SUCCESS|1");
        AndroidSDK.SendEvent("OBB_SUCCESS|2");
        // The first listener is inserted at index 0, so the order is first, late, once. The event
        // "|1" reaches all three and drops once; the event "|2" reaches first and late. args[0] is
        // the text after '|'.
        Assert.Equal("first late1 once first late2 ", fired);
    }

    [Fact]
    public void AlertShowsItsTextsAndClosesOnEachButton()
    {
        string[] buttons = { "Op/Btn_Cancel", "Op/Btn_Sure", "btn_close" };
        for (int button = 1; button <= 3; button++)
        {
            // Resources.Load builds the template outside the scene, so GameObject.Find below can
            // only see this "(Clone)" copy.
            GameObject alert = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Launcher/Alert"));
            int pressed = 0;
            alert.GetComponent<LauncherAlert>().InitAlert("T", "M", "No", "Yes", b => pressed = b);
            Assert.Equal("T M No Yes", string.Join(" ", new[] { "Lbl_Title", "Lbl_Content", "Op/Btn_Cancel/Text", "Op/Btn_Sure/Text" }
                .Select(p => alert.transform.Find(p).GetComponent<Text>().text)));
            alert.transform.Find(buttons[button - 1]).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(button, pressed);
            Assert.NotNull(GameObject.Find(alert.name));
            PlayerLoop.Update();
            Assert.Null(GameObject.Find(alert.name));
        }
    }
}
