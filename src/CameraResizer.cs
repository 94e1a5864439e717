/*
 * On Awake, scales the main camera's orthographic size by 0.75 divided by the screen's aspect
 * ratio.
 */
using UnityEngine;

public class CameraResizer : MonoBehaviour
{
    public const float DefaultRatio = 0.75f;

    public void Awake()
    {
        float ratio = (float) Screen.width / Screen.height;
        // A 1080x1920 screen gives a ratio of 0.5625, so the size is multiplied by about 1.33.
        Camera.main.orthographicSize *= DefaultRatio / ratio;
    }
}
