using UnityEngine;

/// <summary>
/// Sends the game's analytics events; there is no analytics service here, so each is written to the log.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Inst;

    void Awake()
    {
        Inst = this;
    }

    public void NewAppOpenEvent(bool fromNotification)
    {
        Debug.Log("Analytics event: app_open, from " + (fromNotification ? "a notification" : "the app"));
    }
}
