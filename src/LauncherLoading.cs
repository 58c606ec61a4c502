using UnityEngine;

/// <summary>
/// The loading screen that Launcher hands over to after the splash.
/// </summary>
public class LauncherLoading : MonoBehaviour
{
}
