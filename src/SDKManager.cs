using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Logic;

public enum eSDKMngEvent
{
    OBB_SUCCESS,
}

/// <summary>
/// Bridge to the game's Android SDK. It lives on the "AndroidSDKManager" object, where the SDK
/// sends its events by name.
/// </summary>
public class SDKManager : MonoBehaviour
{
    public static SDKManager Inst;

    private record Listener(eSDKMngEvent type, Action<string[]> callBack, bool once);

    private List<Listener> listeners = new List<Listener>();

    void Awake()
    {
        Inst = this;
    }

    public void SendMsg(string type, string msg)
    {
        AndroidSDK.SendMsg(type, msg);
    }

    /// <summary>
    /// A once listener is dropped after it fires; a first one goes ahead of those already there.
    /// </summary>
    public void AddEvent(eSDKMngEvent type, Action<string[]> callBack, bool once, bool first)
    {
        listeners.Insert(first ? 0 : listeners.Count, new Listener(type, callBack, once));
    }

    /// <summary>
    /// Called by the SDK with the event's name and its arguments, joined by '|'.
    /// </summary>
    void OnSDKEvent(string message)
    {
        string[] args = message.Split('|');
        eSDKMngEvent type = Enum.Parse<eSDKMngEvent>(args[0]);
        foreach (Listener listener in listeners.Where(l => l.type == type).ToArray())
        {
            if (listener.once)
            {
                listeners.Remove(listener);
            }
            listener.callBack(args.Skip(1).ToArray());
        }
    }
}
