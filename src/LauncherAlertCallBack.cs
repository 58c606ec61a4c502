/// <summary>
/// Gets the pressed button of a LauncherAlert: 1 cancel, 2 sure, 3 close.
/// </summary>
public delegate void LauncherAlertCallBack(int button);
