/*
 * Wraps the single Recorder found in the scene behind static calls for setup, recording, pausing,
 * flushing and saving GIF captures. Awake must run before these calls: it finds the Recorder and
 * routes its preprocessing, progress and saved events to this object. Those events are passed on
 * to the callbacks given by the latest accepted SaveRecording call. The isSaving flag is set when
 * a save starts and cleared when the file is saved or the save is aborted, so a second save
 * request is ignored while one is pending.
 */
using System;
using System.Threading;
using Moments;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Manages the screen recording functionality of the game.
/// </summary>
public class MomentsRecorder : MonoSingleton<MomentsRecorder>
{
    public static Recorder Recorder { get { return Instance.recorder; } }

    private Recorder recorder;
    private Action preprocessingCompleteCallback;
    private Action<int, float> fileSaveProgressCallback;
    private Action<int, string> fileSavedCallback;

    private bool isSaving;


    void Awake()
    {
        // Expects a Recorder in the scene, since the event assignments below dereference it.
        recorder = FindObjectOfType<Recorder>();
        recorder.OnPreProcessingDone = OnProcessingDone;
        recorder.OnFileSaveProgress = OnFileSaveProgress;
        recorder.OnFileSaved = OnFileSaved;
    }

    public static void SetupRecorder(  bool autoAspect = true, int width = 450, int height = 300, int fps = 20,
                                        float bufferSize = 4f, int repeat = 0, int quality = 50,
                                        ThreadPriority priority = ThreadPriority.BelowNormal)
    {
        Debug.LogError("Setting up recorder");
        Instance.recorder.WorkerPriority = priority;
        Instance.recorder.Setup(autoAspect, width, height, fps, bufferSize, repeat, quality);
    }

    public static void StartRecording()
    {
        // abort any existing save first! to stop svaing while recording gifs, which really destroys performance:
        if (Instance.isSaving) { AbortSave(); }

        // Recording starts only once write-storage permission is granted; otherwise the call does
        // nothing.
        if(PermissionsManager.IsPermissionGranted(AN_ManifestPermission.WRITE_EXTERNAL_STORAGE))
        {
            Instance.recorder.Record();
        }
    }

    public static void PauseRecording()
    {
        // Returns without pausing unless isTemporaryInstance is true; FlushMemory and AbortSave
        // use the same guard.
        if (!isTemporaryInstance) { return; }
        Instance.recorder.Pause();
    }

    public static void FlushMemory()
    {
        if (!isTemporaryInstance) { return; }
        Instance.recorder.FlushMemory();

        // The GIF preview is cleared after the recorder's frame memory.
        GifPreview.Inst.FlushPreview();
    }

    public static void SaveRecording(Action<int, string> onFileSaveComplete = null, Action<int, float> onFileSaveProgressUpdated = null,
                                        Action onPreprocessComplete = null)
    {
        SaveRecording(null, onFileSaveComplete, onFileSaveProgressUpdated, onPreprocessComplete);
    }

    public static void SaveRecording(string filename, Action<int, string> onFileSaveComplete = null, Action<int, float> onFileSaveProgressUpdated = null,
                                        Action onPreprocessComplete = null)
    {
        // A new save is ignored while the recorder is still preprocessing or a previous save is
        // unfinished, so the running save's callbacks are not replaced.
        if (Instance.recorder.State == RecorderState.PreProcessing) { return; }

        if (Instance.isSaving) { return; }

        // Setup callbacks, dat, right?:
        Instance.fileSavedCallback = onFileSaveComplete;
        Instance.fileSaveProgressCallback = onFileSaveProgressUpdated;
        Instance.preprocessingCompleteCallback = onPreprocessComplete;

        Instance.isSaving = true;

        // A null filename, as passed by the overload above, selects the parameterless Save.
        if (filename == null) {
            Instance.recorder.Save();
        } else {
            Instance.recorder.Save(filename);
        }
    }

    public static void AbortSave()
    {
        if (!isTemporaryInstance) { return; }
        Instance.recorder.AbortSave();
        Instance.isSaving = false;
    }

    void OnProcessingDone()
    {
        // Each forwarder checks for null because the save callbacks are optional and default to
        // null.
        if (preprocessingCompleteCallback != null) { preprocessingCompleteCallback(); }
    }

    void OnFileSaveProgress(int id, float percent)
    {
        if (fileSaveProgressCallback != null) { fileSaveProgressCallback(id, percent); }
    }

    void OnFileSaved(int id, string filepath)
    {
        // Cleared before the caller's callback runs, so that callback can start another save at
        // once.
        isSaving = false;

        if (fileSavedCallback != null) { fileSavedCallback(id, filepath); }
    }
}
