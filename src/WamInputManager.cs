/*
 * Turns player input into taps. Each frame, a fresh left click (only when no finger is down) or
 * the first touch's Began phase is cast as a point into 2D physics, and a Hole on the collider
 * found is tapped. WamGameHandler adds this component at Start.
 */
using System;
using UnityEngine;

public class WamInputManager : MonoBehaviour
{
    private void Update()
    {
        ProcessEditorInput();
        ProcessTouchDeviceInput();
    }

    private static void ProcessEditorInput()
    {
        if (!Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            return;
        // A zero-direction raycast returns the collider under the point. This mouse path uses no
        // layer mask; a touch's simulated click is left to the touch path.
        var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        ProcessHit(hit);
    }

    private static void ProcessTouchDeviceInput()
    {
        if (Input.touchCount <= 0)
            return;
        var touch = Input.GetTouch(0);
        // Only the first touch is read, and only when it begins; an unknown phase throws.
        switch (touch.phase)
        {
            case TouchPhase.Began:
                // Unlike the mouse path, the touch ray passes a layer mask, so colliders outside
                // that mask are not found.
                var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector2.zero, float.PositiveInfinity, 1024);
                ProcessHit(hit);
                break;
            case TouchPhase.Ended:
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
            case TouchPhase.Canceled:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private static void ProcessHit(RaycastHit2D hit)
    {
        // Empty hits and colliders without a Hole are ignored.
        if (hit.collider == null)
            return;
        var hole = hit.collider.gameObject.GetComponent<Hole>();
        if (hole == null)
            return;
        hole.Tap();
    }
}
