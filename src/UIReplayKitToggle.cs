/*
 * Slides the ReplayKit record panel and preview panel in and out with Go tweens, reacting to
 * level, player and endless events and to ReplayKit callbacks. Handlers are attached in Start only
 * when the capture manager allows ReplayKit, and all six are removed in OnDestroy. The record
 * panel rests at y=0 and slides down to -70, or to -160 when a preview is requested and available;
 * the preview panel moves between x=0 and x=200.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIReplayKitToggle : MonoBehaviour
{
    public GameObject m_recordObj;
    public RectTransform m_recordRect;
    public Toggle m_toggle;

    public RectTransform m_previewRect;
    public GameObject m_previewObj;

    GoTween _recordTween;
    GoTween _previewTween;

    void Start()
    {
        // Without ReplayKit nothing is subscribed; the removals in OnDestroy still do no harm,
        // since removing a delegate that was never added has no effect.
        if (!CaptureManager.Inst.CanUseReplayKit())
        {
            return;
        }

        EventManager.OnLevelStatusChanged += OnLevelStatusChanged;
        EventManager.OnPlayerStatusChanged += OnPlayerStatusChanged;
        EventManager.OnEndlessStatusChanged += OnEndlessStatusChanged;
        ISN_ReplayKit.ActionRecordStoped += HandleActionRecordStoped;
        ISN_ReplayKit.ActionRecordDiscard += HandleActionRecordDiscard;
        ISN_ReplayKit.ActionShareDialogFinished += HandleActionShareDialogFinished;

        // The record panel starts at y=50 and inactive; ShowHideRecord(true) reactivates it before
        // tweening.
        m_recordRect.anchoredPosition = new Vector3(0, 50, 0);
        m_recordObj.SetActive(false);
    }

    void OnDestroy()
    {
        EventManager.OnLevelStatusChanged -= OnLevelStatusChanged;
        EventManager.OnPlayerStatusChanged -= OnPlayerStatusChanged;
        EventManager.OnEndlessStatusChanged -= OnEndlessStatusChanged;
        ISN_ReplayKit.ActionRecordStoped -= HandleActionRecordStoped;
        ISN_ReplayKit.ActionRecordDiscard -= HandleActionRecordDiscard;
        ISN_ReplayKit.ActionShareDialogFinished -= HandleActionShareDialogFinished;
    }

    private void OnPlayerStatusChanged(EventManager.PlayerEvent newEvent)
    {
        if (newEvent == EventManager.PlayerEvent.start) {
            // A new run slides the record panel back to its resting position.
            ShowHideRecord(false);
        }
        else if (newEvent == EventManager.PlayerEvent.deathAnimComplete)
        {

        }
    }

    private void OnLevelStatusChanged(EventManager.LevelEvent newEvent)
    {
        if (newEvent == EventManager.LevelEvent.Start)
        {
            // Sync the toggle with the capture manager's real recording state before sliding the
            // record panel in.
            if (CaptureManager.Inst.IsRecording())
            {
                m_toggle.isOn = true;
            }
            else
            {
                m_toggle.isOn = false;
            }
            
            ShowHideRecord(true);
        }
        else if (newEvent == EventManager.LevelEvent.Quit)
        {
            ShowHideRecord(false);
            ShowHidePreview(false);
        }
        else if (newEvent == EventManager.LevelEvent.Reset)
        {
            // Reset reshows the record panel after a short wait, once preview availability can be
            // checked.
            StartCoroutine(DelayShow());
        }
        else if (newEvent == EventManager.LevelEvent.Complete)
        {
            // Completion shows the preview panel 1.3 s later, and only if a preview exists by
            // then.
            StartCoroutine(DelayShowPreview());
        }
        else if (newEvent == EventManager.LevelEvent.Unload)
        {
            ShowHidePreview(false);
        }
    }

    private void OnEndlessStatusChanged(EventManager.EndlessEventType type, EventManager.EndlessEventStatus status)
    {
        if (status == EventManager.EndlessEventStatus.Quit)
        {
            ShowHideRecord(false);
        }

        if (status == EventManager.EndlessEventStatus.Setup)
        {
            // Endless setup syncs the toggle but does not move the record panel.
            if (CaptureManager.Inst.IsRecording())
            {
                m_toggle.isOn = true;
            }
            else
            {
                m_toggle.isOn = false;
            }
        }
    }

    void HandleActionRecordDiscard()
    {
        ShowHidePreview(false);
    }

    void HandleActionRecordStoped(ISN_Result res)
    {
        // Only a successful stop clears the toggle; a failed stop leaves it on.
        if (res.IsSucceeded)
        {
            m_toggle.isOn = false;
        }
    }

    void HandleActionShareDialogFinished(ReplayKitVideoShareResult res)
    {
        ShowHidePreview(false);

        // After sharing, the record panel is shown at y=-70 again, but only on the game-over page.
        if (UIManager.Inst.ActivePage() == UIManager.MenuType.GameOver)
        {
            ShowHideRecord(true, false);
        }
    }

    IEnumerator DelayShow()
    {
        // Waits for two end-of-frame points before checking whether a preview is available.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (CaptureManager.Inst.IsPreviewAvailable())
        {
            ShowHideRecord(true, false);
        }
        else
        {
            ShowHideRecord(true);
        }

        yield break;
    }

    IEnumerator DelayShowPreview()
    {
        yield return new WaitForSeconds(1.3f);
        if (CaptureManager.Inst.IsPreviewAvailable())
        {
            ShowHidePreview(true);
        }

        yield break;
    }

    private void ShowHidePreview(bool show)
    {
        if (show)
        {
            // Showing needs both ReplayKit and an available preview; hiding skips these checks.
            if (!CaptureManager.Inst.CanUseReplayKit() || !CaptureManager.Inst.IsPreviewAvailable())
            {
                return;
            }

            if (!m_previewObj.activeSelf)
            {
                m_previewObj.SetActive(true);
            }

            // Slides in over 0.23 s; hiding slides the panel to x=200 but leaves it active.
            Go.to(m_previewRect, 0.23f, new GoTweenConfig()
                .anchoredPosition(new Vector2(0, 0)));
        }
        else
        {
            Go.to(m_previewRect, 0.23f, new GoTweenConfig()
                .anchoredPosition(new Vector2(200, 0)));
        }

    }

    private void ShowHideRecord(bool show, bool withPreview = false)
    {
        if (show)
        {
            if (!CaptureManager.Inst.CanUseReplayKit())
            {
                return;
            }

            if (!m_recordObj.activeSelf)
            {
                m_recordObj.SetActive(true);
            }

            // Stop any running record tween so two tweens never drive anchoredPosition at once.
            if (_recordTween != null)
            {
                _recordTween.destroy();
            }

            // Example: withPreview true with a preview ready gives y=-160, leaving room for the
            // preview; any other case gives y=-70.
            if (withPreview && CaptureManager.Inst.IsPreviewAvailable())
            {
                _recordTween = Go.to(m_recordRect, 0.3f, new GoTweenConfig()
                    .anchoredPosition(new Vector2(0, -160)));
            }
            else
            {
                _recordTween = Go.to(m_recordRect, 0.3f, new GoTweenConfig()
                    .anchoredPosition(new Vector2(0, -70)));
            }
        }
        else
        {
            // Hiding also cancels the current tween and slides the panel back up to y=0 over 0.3
            // s, keeping it active.
            if (_recordTween != null)
            {
                _recordTween.destroy();
            }
            _recordTween= Go.to(m_recordRect, 0.3f, new GoTweenConfig()
                .anchoredPosition(new Vector2(0, 0)));
        }
    }

    public void OnClick_Record()
    {
        if (m_toggle.isOn)
        {
            CaptureManager.Inst.StartRecording();
        }
        else
        {
            CaptureManager.Inst.StopRecording();
            // After stopping, wait 0.8 s; if a preview is ready and the game-over page is showing,
            // lower the record panel to make room for it.
            StartCoroutine(DelayCheckForPreview());
        }
    }

    IEnumerator DelayCheckForPreview()
    {
        yield return new WaitForSeconds(0.8f);
        if (CaptureManager.Inst.IsPreviewAvailable() && UIManager.Inst.ActivePage() == UIManager.MenuType.GameOver)
        {
            ShowHideRecord(true, true);
        }

        yield break;
    }

    public void OnClick_PlayRecording()
    {
        // Playback of the recorded clip is handled entirely by the capture manager.
        CaptureManager.Inst.ShowPreview();
    }

}
