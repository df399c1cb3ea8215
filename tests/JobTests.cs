/*
 * Exercises each job through fresh scenes and asserts what it leaves behind: recorder frame
 * counts, saved files and callbacks, dialogs, PlayerPrefs flags, pending notifications, log lines
 * and tweened positions. New resets the engine's objects and coroutines, PlayerPrefs and the shown
 * dialog, routes the console into the test's log, applies any device setup, builds the scene and
 * plays one frame; Frames then advances time in fixed steps. Tests run one at a time because all
 * of this state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static EventManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job through the scripts as the example's scene joins them, on the engine and device stand-ins.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new JobTests for each test, so each test gets an empty log.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    Scene New(bool ios = false, Action device = null)
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        AndroidDialog.Shown = null;
        // Redirected before the scene is built, so messages from Awake and the first frame land in
        // this test's log.
        Console.SetOut(log);
        device?.Invoke();
        var scene = new Scene(ios);
        // Played so that every Start has run before the test acts.
        Engine.Frame(0.1f);
        return scene;
    }

    static void Frames(int count, float seconds = 0.1f)
    {
        for (int i = 0; i < count; i++) Engine.Frame(seconds);
    }

    static void GrantStorage()
    {
        PermissionsManager.Instance.RequestPermissions(new[] { AN_ManifestPermission.WRITE_EXTERNAL_STORAGE });
        PermissionsManager.Instance.Answer(true);
    }

    [Fact]
    public void GifRecordingNeedsPermissionCapturesUntilPauseAndFlushHidesPreview()
    {
        New();
        MomentsRecorder.SetupRecorder(fps: 10);
        MomentsRecorder.StartRecording();
        Frames(3);
        Assert.Equal(0, MomentsRecorder.Recorder.FrameCount);
        GrantStorage();
        MomentsRecorder.StartRecording();
        Frames(3);
        MomentsRecorder.PauseRecording();
        Frames(3);
        // At 10 fps each 0.1 s frame adds one: three while recording, none once paused.
        Assert.Equal(3, MomentsRecorder.Recorder.FrameCount);
        GifPreview.Inst.gameObject.SetActive(true);
        MomentsRecorder.FlushMemory();
        Assert.Equal(0, MomentsRecorder.Recorder.FrameCount);
        Assert.False(GifPreview.Inst.gameObject.activeSelf);
    }

    [Fact]
    public void GifSaveReportsProgressAndFileRefusesASecondAndAborts()
    {
        New();
        GrantStorage();
        MomentsRecorder.SetupRecorder(fps: 10);
        MomentsRecorder.StartRecording();
        Frames(2);
        MomentsRecorder.PauseRecording();
        var calls = new List<string>();
        Action<int, string> saved = (id, path) => calls.Add($"{id} {Path.GetFileName(path)} {File.ReadAllLines(path).Length}");
        Action<int, float> progress = (id, percent) => calls.Add("" + percent);
        Action pre = () => calls.Add("pre");
        MomentsRecorder.SaveRecording("one", saved, progress, pre);
        // This frame preprocesses; the second save, made while the first is still writing, is
        // expected to be refused.
        Frames(1);
        MomentsRecorder.SaveRecording("two", saved, progress, pre);
        Frames(4);
        // The two frames give two writes, reporting 0.5 then 1, with the saved call on the second
        // and save id 1.
        Assert.Equal(new[] { "pre", "0.5", "1", "1 one.gif 2" }, calls);
        calls.Clear();
        MomentsRecorder.SaveRecording("three", saved);
        // One frame preprocesses and one writes, then the abort; the five frames after it must
        // report nothing.
        Frames(2);
        MomentsRecorder.AbortSave();
        Frames(5);
        MomentsRecorder.SaveRecording("four", saved);
        Frames(5);
        // Id 3 shows that three took an id while two did not.
        Assert.Equal(new[] { "3 four.gif 2" }, calls);
    }

    [Fact]
    public void ReminderOptInAsksOnceAfterFifteenDailyDeaths()
    {
        New();
        void DeathsThenComplete(int deaths)
        {
            for (int i = 0; i < deaths; i++) StatManager.Inst.CountDeath();
            SetEndlessStatus(EndlessEventType.Endless, EndlessEventStatus.Complete);
        }
        // Deaths add up: 15 asks nothing, the 16th asks, and after Yes a total of 31 asks no more.
        DeathsThenComplete(15);
        Assert.Null(AndroidDialog.Shown);
        DeathsThenComplete(1);
        Assert.Equal("New daily seed: Would you like a reminder when a new daily seed is out?", AndroidDialog.Shown.title + ": " + AndroidDialog.Shown.message);
        AndroidDialog.Shown.Press(AndroidDialogResult.YES);
        Assert.Equal(1, PlayerPrefs.GetInt("push.accepted"));
        DeathsThenComplete(15);
        Assert.Null(AndroidDialog.Shown);
    }

    [Fact]
    public void LeavingSchedulesOneReminderOnlyWhenAcceptedAndReturningCancelsIt()
    {
        New();
        var pending = AndroidNotificationManager.Instance.Pending;
        Engine.Focus(false);
        Assert.Empty(pending);
        PlayerPrefs.SetInt("push.accepted", 1);
        // Two losses are expected to leave a single notification, due within 2 s of the next UTC
        // midnight.
        Engine.Focus(false);
        Engine.Focus(false);
        Assert.InRange((DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds - Assert.Single(pending).seconds, 0, 2);
        Engine.Focus(true);
        Assert.Empty(pending);
        Assert.Contains("app_open, from the app", log.ToString());
    }

    [Theory]
    [InlineData(7, true)]
    [InlineData(0, false)]
    public void LaunchFromANotificationIsCountedAndCancelsPending(int launchId, bool fromNotification)
    {
        // Runs before the scene is built: a launch id and a notification already pending, which
        // either launch is expected to cancel.
        New(device: () =>
        {
            AndroidNotificationManager.Instance.LaunchId = launchId;
            AndroidNotificationManager.Instance.ScheduleLocalNotification("t", "m", 60, new Color32());
        });
        Assert.Empty(AndroidNotificationManager.Instance.Pending);
        Assert.Equal(fromNotification, log.ToString().Contains("app_open, from a notification"));
    }

    [Fact]
    public void GifPermissionPanelExplainsRequestsAndFollowsTheAnswer()
    {
        var gif = New().gifPermissions;
        Assert.True(gif.m_gifDisabledPanel.activeSelf && gif.m_gifDisableMsg.activeSelf);
        CaptureManager.Inst.RecordGifInEndless(true);
        foreach (bool grant in new[] { false, true })
        {
            gif.OnClick();
            Assert.Equal("Storage permission", AndroidDialog.Shown.title);
            AndroidDialog.Shown.Press(AndroidDialogResult.CLOSED);
            PermissionsManager.Instance.Answer(grant);
            Assert.Equal(grant, CaptureManager.Inst.CanRecordGif());
            Assert.Equal(!grant, gif.m_gifDisableMsg.activeSelf);
        }
    }

    [Fact]
    public void GifPreviewPanelShowsThePreviewOnlyWithGifOn()
    {
        var panel = New().gifPreviewPanel.gameObject;
        Assert.False(GifPreview.Inst.gameObject.activeSelf);
        CaptureManager.Inst.RecordGifInEndless(true);
        panel.SetActive(false);
        panel.SetActive(true);
        Assert.True(GifPreview.Inst.gameObject.activeSelf);
    }

    [Fact]
    public void RecordToggleStartsAndStopsGifRecording()
    {
        var record = New().record;
        GrantStorage();
        CaptureManager.Inst.RecordGifInEndless(true);
        foreach (bool on in new[] { true, false })
        {
            record.m_toggle.isOn = on;
            record.OnClick();
            Assert.Equal(on, MomentsRecorder.Recorder.State == Moments.RecorderState.Recording);
        }
    }

    [Fact]
    public void ReplayKitControlFollowsLevelAndPlayerOnlyWhereReplayKitIs()
    {
        foreach (bool ios in new[] { true, false })
        {
            var kit = New(ios).replayKit;
            ISN_ReplayKit.Instance.StartRecording();
            float Y(Action step) { step(); Frames(4); return kit.m_recordRect.anchoredPosition.y; }
            // Where ReplayKit is, the record control slides down to y -70 within 0.4 s; without it
            // nothing moves.
            Assert.Equal(ios ? -70 : 0, Y(() => SetLevelStatus(LevelEvent.Start)));
            Assert.Equal(ios, kit.m_toggle.isOn && kit.m_recordObj.activeSelf);
            CaptureManager.Inst.StopRecording();
            Assert.False(kit.m_toggle.isOn);
            Assert.Equal(0, Y(() => SetPlayerStatus(PlayerEvent.start)));
            Y(() => SetLevelStatus(LevelEvent.Start));
            Assert.Equal(0, Y(() => SetLevelStatus(LevelEvent.Quit)));
        }
        // A control from a cleared scene must stay inactive when a new scene's level starts.
        var gone = New(ios: true).replayKit;
        New(ios: true);
        SetLevelStatus(LevelEvent.Start);
        Assert.False(gone.m_recordObj.activeSelf);
    }

    [Fact]
    public void ReplayKitStopPreviewAndShareMoveTheControls()
    {
        var kit = New(ios: true).replayKit;
        // Plays n half-second frames, then reads the preview's x (200 hidden, 0 shown) and the
        // record control's y.
        string At(int halfSeconds) { Frames(halfSeconds, 0.5f); return $"{kit.m_previewRect.anchoredPosition.x} {kit.m_recordRect.anchoredPosition.y}"; }
        SetLevelStatus(LevelEvent.Start);
        kit.m_toggle.isOn = true;
        kit.OnClick_Record();
        UIManager.Inst.ShowPage(UIManager.MenuType.GameOver);
        kit.m_toggle.isOn = false;
        kit.OnClick_Record();
        Assert.Equal("200 -70", At(2));
        // Stopped on the game-over page, the record control stays at -70 for 1 s and is at -160 by
        // 1.5 s.
        Assert.Equal("200 -160", At(1));
        SetLevelStatus(LevelEvent.Complete);
        Assert.Equal("200 -160", At(3));
        // After level complete, the preview stays off for 1.5 s and has slid in by 2 s.
        Assert.Equal("0 -160", At(1));
        kit.OnClick_PlayRecording();
        Assert.Contains("share sheet shown", log.ToString());
        ISN_ReplayKit.Instance.CloseShareDialog();
        // Closing the share sheet sends the preview out and the record control back within 0.5 s.
        Assert.Equal("200 -70", At(1));
        SetLevelStatus(LevelEvent.Complete);
        Assert.Equal("0 -70", At(4));
        kit.m_toggle.isOn = true;
        kit.OnClick_Record();
        Assert.Equal("200 -70", At(1));
    }
}
