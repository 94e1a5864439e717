/*
 * On each frame, resizes the panel's anchors to match the area from GetSafeArea whenever it
 * differs from the last area applied.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform canvas;
    public RectTransform panel;

    /// <summary>
    /// Starts at zero size, so the first Update with a nonzero screen applies the area.
    /// </summary>
    Rect lastSafeArea = new Rect(0, 0, 0, 0);

    Rect GetSafeArea()
    {
        float startX = 0;
        float startY = 0;
        float width = Screen.width;
        float height = Screen.height;

        return new Rect(startX, startY, width, height);
    }

    void Start()
    {
    }

    void ApplySafeArea(Rect area)
    {
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;

        // Pixel coordinates become normalized anchors; a full screen of 1080 by 1920 gives
        // anchorMin (0,0) and anchorMax (1,1).
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    void Update()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != lastSafeArea)
        {
            ApplySafeArea(safeArea);
        }
    }
}
