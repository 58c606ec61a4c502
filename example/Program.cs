// Does the engine's part of starting Launcher, then opens its alert dialog. See README.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// AddComponent runs Launcher's Awake at once, but Start waits for the first PlayerLoop.Update, so
// the fields set from the arguments below are in place before Start.
Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
int press = 2;
// Each argument is name=value; splitting into at most two parts keeps any later '=' inside the
// value.
foreach (string[] pair in args.Select(a => a.Split('=', 2)))
{
    FieldInfo field = typeof(Launcher).GetField(pair[0], BindingFlags.Public | BindingFlags.Instance);
    if (pair[0] == "platform")
        Application.platform = Enum.Parse<RuntimePlatform>(pair[1]);
    else if (pair[0] == "press")
        press = int.Parse(pair[1]);
    else if (field == null)
    {
        Console.Error.WriteLine("Launcher has no field " + pair[0]);
        return 1;
    }
    else
        field.SetValue(launcher, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1]) : Convert.ChangeType(pair[1], field.FieldType));
}

// The loop runs at most 600 frames, which is 10 s at 60 frames a second. Once LauncherLoading is
// present, the run ends 30 frames later: if it appears at frame 430, last becomes 460.
for (int frame = 1, last = 600; frame <= last; frame++)
{
    PlayerLoop.Update();
    Transform win = launcher.transform.Find("LauncherLoading");
    if (win?.GetComponent<LauncherLoading>() != null)
        last = Math.Min(last, frame + 30);
    if (frame % 30 == 0)
        Console.WriteLine($"{frame / 60f:0.0}s: " + (win == null ? "nothing shows" : string.Join(", ", new[] { "splash", "splash2", "loading" }
            .Select(name => win.Find("Canvas/" + name))
            .Select(t => t.gameObject.name + (t.gameObject.activeSelf ? " on" : " off") + (t.GetComponent<RawImage>() is RawImage i ? $" alpha {i.color.a:0.00}" : "")))));
}

GameObject alert = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Launcher/Alert"));
int pressed = 0;
alert.GetComponent<LauncherAlert>().InitAlert("Update", "A new version is ready.", "Later", "Update now", button => pressed = button);
foreach (string path in new[] { "Lbl_Title", "Lbl_Content", "Op/Btn_Cancel/Text", "Op/Btn_Sure/Text" })
    Console.WriteLine(path + ": " + alert.transform.Find(path).GetComponent<Text>().text);
// A press of 1, 2 or 3 clicks cancel, sure or close, in the same order as the callback's button
// numbers.
alert.transform.Find(new[] { "Op/Btn_Cancel", "Op/Btn_Sure", "btn_close" }[press - 1]).GetComponent<Button>().onClick.Invoke();
PlayerLoop.Update();
Console.WriteLine($"Pressed {press}: the callback got {pressed}, and the dialog is {(GameObject.Find(alert.name) == null ? "gone" : "still there")}.");
return 0;
