// Stand-in for the Android Native plug-in and the Android device behind it. What the device does
// (a button pressed, a permission answered, the launching notification) is one plain member each.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;
    public static T Instance => instance ? instance : instance = new GameObject(typeof(T).Name).AddComponent<T>();
}

public enum AndroidDialogResult { YES, NO, CLOSED }

public class AndroidDialog
{
    /// <summary>The dialog on screen, null when none.</summary>
    public static AndroidDialog Shown;
    public string title, message;
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no) => Show(new AndroidDialog(), title, message, yes, no);

    protected static T Show<T>(T dialog, params string[] text) where T : AndroidDialog
    {
        (dialog.title, dialog.message) = (text[0], text[1]);
        Debug.Log("Dialog shown: " + string.Join(" | ", text));
        return (T)(Shown = dialog);
    }

    /// <summary>Device side: the player presses a button.</summary>
    public void Press(AndroidDialogResult result)
    {
        Shown = null;
        ActionComplete?.Invoke(result);
    }
}

public class AndroidMessage : AndroidDialog
{
    public static AndroidMessage Create(string title, string message) => Show(new AndroidMessage(), title, message);
}

public enum AN_ManifestPermission { WRITE_EXTERNAL_STORAGE }
public enum AN_PermissionState { Granted, Denied }

public class AN_GrantPermissionsResult
{
    public Dictionary<AN_ManifestPermission, AN_PermissionState> RequestedPermissionsState = new();
}

public class PermissionsManager : SA_Singleton<PermissionsManager>
{
    public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;
    HashSet<AN_ManifestPermission> granted = new();
    AN_ManifestPermission[] requested;

    public static bool IsPermissionGranted(AN_ManifestPermission permission) => Instance.granted.Contains(permission);

    /// <summary>
    /// No system prompt appears in this stub; the request waits until Answer is called, and a
    /// second request before then replaces the first.
    /// </summary>
    public void RequestPermissions(AN_ManifestPermission[] permissions)
    {
        requested = permissions;
        Debug.Log("Permission requested: " + string.Join(", ", permissions));
    }

    /// <summary>Device side: the player answers the pending request.</summary>
    public void Answer(bool grant)
    {
        var result = new AN_GrantPermissionsResult();
        foreach (AN_ManifestPermission p in requested)
        {
            if (grant) granted.Add(p); else granted.Remove(p);
            result.RequestedPermissionsState[p] = grant ? AN_PermissionState.Granted : AN_PermissionState.Denied;
        }
        requested = null;
        ActionPermissionsRequestCompleted?.Invoke(result);
    }
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public event Action<int> OnNotificationIdLoaded;
    /// <summary>Device side: the id of the notification the app was launched from, 0 for none.</summary>
    public int LaunchId;
    public List<(int id, string title, string message, int seconds)> Pending = new();
    int lastId;

    /// <summary>
    /// The color is ignored and nothing is ever posted here: each call only appends to Pending and
    /// logs, where a device would show the notification once the seconds pass.
    /// </summary>
    public int ScheduleLocalNotification(string title, string message, int seconds, Color32 color)
    {
        Pending.Add((++lastId, title, message, seconds));
        Debug.Log($"Notification {lastId} scheduled in {seconds} s: {title} / {message}");
        return lastId;
    }

    public void CancelAllLocalNotifications()
    {
        Pending.Clear();
        Debug.Log("Notifications cancelled");
    }

    public void LoadLaunchNotificationId() => OnNotificationIdLoaded?.Invoke(LaunchId);
}
