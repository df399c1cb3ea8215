using UnityEngine;

/// <summary>
/// Shows the GIF preview.
/// </summary>
public class GifPreview : MonoBehaviour
{
    public static GifPreview Inst;

    void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Hides the preview, as the frames it showed are gone.
    /// </summary>
    public void FlushPreview()
    {
        gameObject.SetActive(false);
    }
}
