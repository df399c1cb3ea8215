/*
 * Routes capture by device: where ISN_ReplayKit reports IsAvailable, start and stop go to
 * ReplayKit; elsewhere start reaches the Moments recorder only when the gif.endless PlayerPrefs
 * flag is 1, and stop pauses it. IsRecording, IsPreviewAvailable and ShowPreview ask ReplayKit on
 * every device.
 */
using UnityEngine;

/// <summary>
/// The device's capture: ReplayKit where the device has it, else GIF recording where the player
/// turned it on for endless.
/// </summary>
public class CaptureManager : MonoBehaviour
{
    public static CaptureManager Inst;

    void Awake()
    {
        Inst = this;
    }

    public bool CanUseReplayKit()
    {
        return ISN_ReplayKit.Instance.IsAvailable;
    }

    public bool CanRecordGif()
    {
        // A missing key reads as 0, so GIF recording is off until it is turned on.
        return PlayerPrefs.GetInt("gif.endless") == 1;
    }

    public void RecordGifInEndless(bool record)
    {
        PlayerPrefs.SetInt("gif.endless", record ? 1 : 0);
    }

    public void StartRecording()
    {
        if (CanUseReplayKit())
        {
            ISN_ReplayKit.Instance.StartRecording();
        }
        else if (CanRecordGif())
        {
            MomentsRecorder.StartRecording();
        }
    }

    public void StopRecording()
    {
        if (CanUseReplayKit())
        {
            ISN_ReplayKit.Instance.StopRecording();
        }
        else
        {
            MomentsRecorder.PauseRecording();
        }
    }

    public bool IsRecording()
    {
        return ISN_ReplayKit.Instance.IsRecording;
    }

    public bool IsPreviewAvailable()
    {
        return ISN_ReplayKit.Instance.IsPreviewAvailable;
    }

    public void ShowPreview()
    {
        ISN_ReplayKit.Instance.ShowVideoShareDialog();
    }
}
