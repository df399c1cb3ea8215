// Stand-in for the iOS Native plug-in's ReplayKit part and the iOS device behind it. What the device
// does (it has ReplayKit, the share sheet is closed) is one plain member each.
using System;
using UnityEngine;

public class ISN_Result
{
    public bool IsSucceeded;
    public ISN_Result(bool succeeded) { IsSucceeded = succeeded; }
}

/// <summary>What the share sheet gives when it closes.</summary>
public class ReplayKitVideoShareResult { }

public class ISN_ReplayKit : SA_Singleton<ISN_ReplayKit>
{
    public static event Action<ISN_Result> ActionRecordStoped;
    public static event Action ActionRecordDiscard;
    public static event Action<ReplayKitVideoShareResult> ActionShareDialogFinished;

    /// <summary>Device side: an iOS device with ReplayKit.</summary>
    public bool IsAvailable;
    public bool IsRecording { get; private set; }
    public bool IsPreviewAvailable { get; private set; }

    public void StartRecording()
    {
        if (IsPreviewAvailable)
        {
            IsPreviewAvailable = false;
            ActionRecordDiscard?.Invoke();
        }
        IsRecording = true;
        Debug.Log("ReplayKit recording");
    }

    public void StopRecording()
    {
        bool wasRecording = IsRecording;
        IsRecording = false;
        IsPreviewAvailable |= wasRecording;
        Debug.Log("ReplayKit stopped, recording held: " + IsPreviewAvailable);
        ActionRecordStoped?.Invoke(new ISN_Result(wasRecording));
    }

    public void ShowVideoShareDialog() => Debug.Log("ReplayKit share sheet shown");

    /// <summary>Device side: the player closes the share sheet.</summary>
    public void CloseShareDialog() => ActionShareDialogFinished?.Invoke(new ReplayKitVideoShareResult());
}
