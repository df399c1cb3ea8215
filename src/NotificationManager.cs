/*
 * Handles Android local notifications: Start subscribes to the launch-notification id and to
 * endless-event status changes. Losing focus clears pending notifications and, if the player
 * accepted, schedules one for the next reset. Regaining focus clears them and logs an app open.
 * The permission dialog appears after a completed endless event once the deathDaily stat passes a
 * stored threshold.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    void Start()
    {
        // Subscribing before the load call ensures the handler is attached even if the id is
        // reported immediately.
        AndroidNotificationManager.Instance.OnNotificationIdLoaded += OnNotificationIdLoaded;
        AndroidNotificationManager.Instance.LoadLaunchNotificationId();
        EventManager.OnEndlessStatusChanged += OnEndlessStatusChanged;
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
            AnalyticsManager.Inst.NewAppOpenEvent(false);
        }
        else if (!focus)
        {
            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
            // The flag is only written by onPushNotificationCheckClose when the player answers
            // YES, so no reminder is scheduled before consent.
            if (PlayerPrefs.GetInt("push.accepted") == 1)
            {
                ScheduleNotification();
            }
        }
    }

    void OnEndlessStatusChanged(EventManager.EndlessEventType newType, EventManager.EndlessEventStatus newStatus)
    {
        if (newStatus == EventManager.EndlessEventStatus.Complete)
        {
            int nextAsk = PlayerPrefs.GetInt("push.nextAsk", 15);
            // Strictly greater: with the default threshold of 15, the stat must reach 16.
            if (StatManager.Inst.GetStat(StatManager.StatType.deathDaily).ToInt() > nextAsk)
            {
                int asked = PlayerPrefs.GetInt("push.asked", 0);
                // Once push.asked is set to 1 it is never cleared here, so the dialog shows at
                // most once.
                if (asked == 0)
                {
                    AskForPermission();
                    PlayerPrefs.SetInt("push.asked", 1);
                    PlayerPrefs.SetInt("push.nextAsk", nextAsk + 15);
                }
            }
        }
    }

    void OnNotificationIdLoaded(int notificationid)
    {
        print("App was laucnhed with notification id: " + notificationid);
        // Only positive ids record the open as coming from a notification.
        if (notificationid > 0)
        {
            AnalyticsManager.Inst.NewAppOpenEvent(true);
        }
        AndroidNotificationManager.Instance.CancelAllLocalNotifications();
    }

    public void AskForPermission()
    {
        string ptitle = LanguageManager.Inst.GetTranslation("ID_PushSeedTitle");
        string pmessage = LanguageManager.Inst.GetTranslation("ID_PushSeedMessage");
        string pyes = LanguageManager.Inst.GetTranslation("ID_Yes");
        string pno = LanguageManager.Inst.GetTranslation("ID_No");

        AndroidDialog dialog = AndroidDialog.Create(ptitle, pmessage, pyes + "!", pno);
        dialog.ActionComplete += onPushNotificationCheckClose;
    }

    void onPushNotificationCheckClose(AndroidDialogResult result)
    {
        if (result == AndroidDialogResult.YES)
        {
            PlayerPrefs.SetInt("push.accepted", 1);
        }
    }

    void ScheduleNotification()
    {
        double time = GameManager.Inst.TimeUntilReset().TotalSeconds;

        string ltitle = LanguageManager.Inst.GetTranslation("ID_PushSeedTitle");
        string lmessage = LanguageManager.Inst.GetTranslation("ID_PushSeedAlert");

        // The cast truncates the delay to whole seconds, so 3600.9 becomes 3600.
        AndroidNotificationManager.Instance.ScheduleLocalNotification(ltitle, lmessage, (int)time, new Color32(18, 85, 115, 255));
    }

    
}
