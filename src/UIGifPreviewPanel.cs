/*
 * Each time this component is enabled, shows the preview object when the capture manager can
 * record a GIF and hides it otherwise; without a manager nothing changes.
 */
using UnityEngine;

public class UIGifPreviewPanel : MonoBehaviour
{
    public GameObject m_previewObj;

    void OnEnable()
    {
        if (CaptureManager.Inst)
        {
            if (CaptureManager.Inst.CanRecordGif())
            {
                if (!m_previewObj.activeSelf)
                {
                    m_previewObj.SetActive(true);
                }
            }
            else
            {
                if (m_previewObj.activeSelf)
                {
                    m_previewObj.SetActive(false);
                }
            }
        }
    }
}
