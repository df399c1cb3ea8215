// The host's part: builds a level's scene from the scripts, wired as the inspector would, then plays
// the player and the device frame by frame. Argument: android or ios.
using System;
using System.IO;
using Moments;
using UnityEngine;
using UnityEngine.UI;
using static EventManager;

bool ios = args.Length > 0 && args[0] == "ios";
// Set before the scene exists, as the tests' device step does, so the launch reads as coming from
// notification 7.
if (!ios) AndroidNotificationManager.Instance.LaunchId = 7;
// Building the scene sets ReplayKit's availability from ios, which decides whether CaptureManager
// uses ReplayKit.
var scene = new Scene(ios);
var kit = scene.replayKit;
var gif = scene.gifPermissions;

void Step(string what, Action act, float seconds = 0)
{
    Console.WriteLine("\n== " + what);
    act();
    // One frame always, then one more per 0.1 s while over 0.15 s is left: 0.5 gives 5 frames, 1.2
    // gives 12, 0 gives 1; the 0.15 margin keeps float drift in the subtraction from adding a
    // frame.
    for (Engine.Frame(0.1f); seconds > 0.15f; seconds -= 0.1f) Engine.Frame(0.1f);
    Console.WriteLine(ios ? $"record control at {kit.m_recordRect.anchoredPosition}, toggle {kit.m_toggle.isOn}, preview at {kit.m_previewRect.anchoredPosition}"
        : $"GIF on {CaptureManager.Inst.CanRecordGif()}, disabled panel {gif.m_gifDisabledPanel.activeSelf}, message {gif.m_gifDisableMsg.activeSelf}, preview {GifPreview.Inst.gameObject.activeSelf}");
}
void Click(Toggle toggle, Action onClick) { toggle.isOn = !toggle.isOn; onClick(); }

Step(ios ? "first frame" : "first frame, launched from notification 7", () => { });
if (ios)
{
    Step("record toggle clicked on, level start", () => { Click(scene.record.m_toggle, scene.record.OnClick); SetLevelStatus(LevelEvent.Start); }, 0.5f);
    Step("player starts", () => SetPlayerStatus(PlayerEvent.start), 0.5f);
    Step("player dies, game over page, record control clicked off, 1 s", () =>
    {
        UIManager.Inst.ShowPage(UIManager.MenuType.GameOver);
        Click(kit.m_toggle, kit.OnClick_Record);
    }, 1.2f);
    Step("level complete, 1.5 s", () => SetLevelStatus(LevelEvent.Complete), 1.6f);
    Step("preview played", kit.OnClick_PlayRecording);
    Step("share sheet closed", ISN_ReplayKit.Instance.CloseShareDialog, 0.5f);
    Step("level quit", () => SetLevelStatus(LevelEvent.Quit), 0.5f);
    Step("level reset", () => SetLevelStatus(LevelEvent.Reset), 0.5f);
    return;
}
Step("GIF panel clicked", gif.OnClick);
Step("explanation closed, permission granted", () =>
{
    // Closes the storage explanation the click brought up, then grants the permission request, in
    // the same order the tests use.
    AndroidDialog.Shown.Press(AndroidDialogResult.CLOSED);
    PermissionsManager.Instance.Answer(true);
});
Step("GIF preview panel enabled again", () =>
{
    // Turning it off first is needed: SetActive(true) on an object that is already active returns
    // at once without calling OnEnable.
    scene.gifPreviewPanel.gameObject.SetActive(false);
    scene.gifPreviewPanel.gameObject.SetActive(true);
});
Step("recorder set up at 10 fps, record toggle clicked on, 1 s, clicked off", () =>
{
    // At 10 fps each 0.1 s frame adds one captured frame, so the 1 s step holds about 10.
    MomentsRecorder.SetupRecorder(fps: 10);
    Click(scene.record.m_toggle, scene.record.OnClick);
}, 1);
Click(scene.record.m_toggle, scene.record.OnClick);
Console.WriteLine($"recorder {MomentsRecorder.Recorder.State}, {MomentsRecorder.Recorder.FrameCount} frames");
string saved = null;
// Saving takes one frame to preprocess and one per captured frame, and the last also reports the
// path: 10 frames need 11, within the 12 that 1.2 s plays.
Step("GIF saved", () => MomentsRecorder.SaveRecording("example", (id, path) => saved = path,
    (id, percent) => Console.WriteLine($"save {id}: {percent:P0}"), () => Console.WriteLine("preprocessed")), 1.2f);
Console.WriteLine($"wrote {saved}: {File.ReadAllLines(saved).Length} frames");
Step("memory flushed", MomentsRecorder.FlushMemory);
// The tests expect the 16th death of the day, not the 15th, to bring up the reminder question when
// endless completes; Yes accepts it.
Step("16 deaths today, endless complete, Yes pressed", () =>
{
    for (int i = 0; i < 16; i++) StatManager.Inst.CountDeath();
    SetEndlessStatus(EndlessEventType.Endless, EndlessEventStatus.Complete);
    AndroidDialog.Shown.Press(AndroidDialogResult.YES);
});
Step("focus lost", () => Engine.Focus(false));
Step("focus regained", () => Engine.Focus(true));
Console.WriteLine("notifications pending: " + AndroidNotificationManager.Instance.Pending.Count);

/// <summary>A level's scene: the managers, and the UI scripts wired as the inspector would.</summary>
public class Scene
{
    public UIRecordToggle record;
    public UIReplayKitToggle replayKit;
    public UIAndroidGifPermissions gifPermissions;
    public UIGifPreviewPanel gifPreviewPanel;

    public Scene(bool ios)
    {
        ISN_ReplayKit.Instance.IsAvailable = ios;
        // Each manager gets its own active GameObject, so its Awake runs at once and sets Inst;
        // GifPreview.Inst is needed below.
        foreach (Type type in new[] { typeof(CaptureManager), typeof(GifPreview), typeof(StatManager), typeof(LanguageManager), typeof(GameManager),
            typeof(UIManager), typeof(AnalyticsManager), typeof(NotificationManager), typeof(Recorder) })
            new GameObject(type.Name, type);
        record = Ui<UIRecordToggle>(ui => ui.m_toggle = new GameObject("Toggle", typeof(Toggle)).GetComponent<Toggle>());
        replayKit = Ui<UIReplayKitToggle>(ui =>
        {
            ui.m_recordObj = new GameObject("Record", typeof(RectTransform), typeof(Toggle));
            ui.m_recordRect = ui.m_recordObj.GetComponent<RectTransform>();
            ui.m_toggle = ui.m_recordObj.GetComponent<Toggle>();
            ui.m_previewObj = new GameObject("Preview", typeof(RectTransform));
            ui.m_previewRect = ui.m_previewObj.GetComponent<RectTransform>();
            ui.m_previewRect.anchoredPosition = new Vector2(200, 0);
        });
        gifPermissions = Ui<UIAndroidGifPermissions>(ui =>
        {
            ui.m_gifDisabledPanel = new GameObject("Gif Disabled Panel");
            ui.m_gifDisableMsg = new GameObject("Gif Disabled Message");
            // Both start hidden; with GIF off, the tests expect both to be shown after the first
            // frame.
            ui.m_gifDisabledPanel.SetActive(false);
            ui.m_gifDisableMsg.SetActive(false);
        });
        gifPreviewPanel = Ui<UIGifPreviewPanel>(ui => ui.m_previewObj = GifPreview.Inst.gameObject);
    }

    // The fields are set before the object is enabled, as a loaded scene has them.
    static T Ui<T>(Action<T> wire) where T : MonoBehaviour
    {
        var holder = new GameObject(typeof(T).Name);
        // Adding the component to an inactive holder skips Awake and OnEnable; they run at
        // SetActive(true), after wire.
        holder.SetActive(false);
        T ui = holder.AddComponent<T>();
        wire(ui);
        holder.SetActive(true);
        return ui;
    }
}
