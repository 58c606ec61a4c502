// Stand-in for Unity's Google Play OBB downloader plug-in: the OBB folder lies under the storage
// that EXTERNAL_STORAGE names, and FetchOBB stands for the Play Store download.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid() => Application.platform == RuntimePlatform.Android;

    public static string GetExpansionFilePath()
    {
        string storage = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
        return Directory.Exists(storage) ? Path.Combine(storage, "Android", "obb") : null;
    }

    public static string GetMainOBBPath(string expansionFilePath) => FindOBB(expansionFilePath, "main");

    public static string GetPatchOBBPath(string expansionFilePath) => FindOBB(expansionFilePath, "patch");

    static string FindOBB(string folder, string kind) =>
        Directory.Exists(folder) ? Directory.GetFiles(folder, kind + ".*.obb").FirstOrDefault() : null;

    public static void FetchOBB()
    {
        string folder = GetExpansionFilePath();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "main.1.obb"), "");
        Debug.Log("GooglePlayDownloader: fetched main.1.obb");
        AndroidSDK.SendEvent("OBB_SUCCESS");
    }
}
