// Stand-in for TouchScript's gestures (TouchScript.Gestures): raised by the host on the object they sit on.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace TouchScript.Gestures
{
    // A gesture answers the host's touches only while its component is active and enabled.
    public abstract class Gesture : MonoBehaviour, IHostGesture
    {
        protected void Raise(EventHandler<EventArgs> handler)
        {
            if (isActiveAndEnabled)
                handler?.Invoke(this, EventArgs.Empty);
        }

        public virtual void HostTap() { }
        public virtual void HostPress(float seconds) { }
        public virtual void HostRelease() { }
        public virtual void HostFlick(Vector2 screenVector) { }
        public virtual void HostTransform(float scale) { }
        public virtual void HostTransformEnd() { }
    }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;
        public override void HostTap() { Raise(Tapped); }
    }

    public class LongPressGesture : Gesture
    {
        public float TimeToPress = 1f;
        public event EventHandler<EventArgs> LongPressed;
        public override void HostPress(float seconds) { if (seconds >= TimeToPress) Raise(LongPressed); }
    }

    // Any touch lifting off the object: the end of a press or of a tap.
    public class ReleaseGesture : Gesture
    {
        public event EventHandler<EventArgs> Released;
        public override void HostRelease() { Raise(Released); }
        public override void HostTap() { Raise(Released); }
    }

    public class FlickGesture : Gesture
    {
        public Vector2 ScreenFlickVector { get; private set; }
        public event EventHandler<EventArgs> Flicked;
        public override void HostFlick(Vector2 screenVector)
        {
            ScreenFlickVector = screenVector;
            Raise(Flicked);
        }
    }

    public class TransformGesture : Gesture
    {
        public float DeltaScale { get; private set; } = 1f;
        public event EventHandler<EventArgs> Transformed;
        public event EventHandler<EventArgs> TransformCompleted;
        public override void HostTransform(float scale)
        {
            DeltaScale = scale;
            Raise(Transformed);
        }
        public override void HostTransformEnd()
        {
            DeltaScale = 1f;
            Raise(TransformCompleted);
        }
    }
}
