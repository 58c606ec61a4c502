// Stand-in for the game's Android SDK (its Java side): it prints what the game sends it, and sends
// its events back by name to the "AndroidSDKManager" object, the way UnitySendMessage does.
using UnityEngine;

public static class AndroidSDK
{
    public static void SendMsg(string type, string msg) => Debug.Log("AndroidSDK: " + type + " " + msg);

    public static void SendEvent(string message) => GameObject.Find("AndroidSDKManager").SendMessage("OnSDKEvent", message);
}
