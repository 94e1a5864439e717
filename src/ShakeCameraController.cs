/*
 * Moves the main camera to a random point within a circle of radius Amplitude each frame for
 * Duration seconds, then restores the position saved at the start. Calls made during a shake are
 * ignored, so the saved position is never taken from an already shaken camera.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the main camera a little for a short time, then puts it back.
/// </summary>
public class ShakeCameraController : MonoBehaviour
{
    public float Duration = 0.1f;
    public float Amplitude = 0.05f;

    private Vector3 _cameraPosition;
    private bool _shaking;

    public void Shake()
    {
        if(_shaking || Camera.main == null)
        {
            return;
        }

        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine()
    {
        _shaking = true;
        Transform cameraTransform = Camera.main.transform;
        _cameraPosition = cameraTransform.position;
        float time = 0f;
        while(time < Duration)
        {
            cameraTransform.position = _cameraPosition + (Vector3) (Random.insideUnitCircle * Amplitude);
            time += Time.deltaTime;
            yield return null;
        }

        cameraTransform.position = _cameraPosition;
        _shaking = false;
    }
}
