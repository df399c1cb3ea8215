/*
 * Starts recording when the toggle is on and stops it when off, reading the toggle state at click
 * time.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIRecordToggle : MonoBehaviour
{
    public Toggle m_toggle;

    public void OnClick()
    {
        if (m_toggle.isOn)
        {
            CaptureManager.Inst.StartRecording();
        }
        else
        {
            CaptureManager.Inst.StopRecording();
        }
    }
}
