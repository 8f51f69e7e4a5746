/*
 * Keeps a camera's picture no wider than 2:1. Awake saves the starting viewport rect,
 * AdjustAspectRatio narrows the rect to a centred band when the window is wider than 2:1 and
 * leaves it alone otherwise, and RevertAspectRatio restores the saved rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioForcer : MonoBehaviour
{
    [SerializeField] private Camera Camera;
    private Rect originalRect;

    private void Awake()
    {
        originalRect = Camera.rect;
    }

    public void AdjustAspectRatio()
    {
        float targetAspect = 2.0f; // Tylko maksymalna proporcja
        float windowaspect = (float)Screen.width / (float)Screen.height;

        if (windowaspect > targetAspect)
        {
            float scaleheight = windowaspect / targetAspect;

            if (scaleheight < 1.0f)
            {
                Rect rect = Camera.rect;
                rect.width = 1.0f;
                rect.height = scaleheight;
                rect.x = 0;
                rect.y = (1.0f - scaleheight) / 2.0f;
                Camera.rect = rect;
            }
            else
            {
                // The width becomes 2 divided by the window aspect. A 2400×1000 window (aspect
                // 2.4) gives scaleheight 1.2, width 0.833 and x 0.083, which centres the band.
                float scalewidth = 1.0f / scaleheight;
                Rect rect = Camera.rect;
                rect.width = scalewidth;
                rect.height = 1.0f;
                rect.x = (1.0f - scalewidth) / 2.0f;
                rect.y = 0;
                Camera.rect = rect;
            }
        }
    }

    public void RevertAspectRatio()
    {
        Camera.rect = originalRect;
    }
}
