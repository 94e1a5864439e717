// Stand-in for Unity's UnityEngine.Rigidbody2D, RigidbodyType2D, RigidbodyConstraints2D and ForceMode2D (engine not available here).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    /// <summary>Moved by Physics2D.Step: velocity, gravity and drag; no solver beyond a push-out on contact.</summary>
    public sealed class Rigidbody2D : Component
    {
        private float _mass = 1f;
        private bool _awake = true;
        internal Vector2? pendingPosition;
        internal float? pendingRotation;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        public float mass { get { return _mass; } set { _mass = Mathf.Max(value, 0.0001f); } }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            float dt = mode == ForceMode2D.Impulse ? 1f : Physics2D.StepTime;
            velocity += force / mass * dt;
            _awake = true;
        }

        /// <summary>
        /// This divides by mass, where Unity divides by the body's rotational inertia. Unlike
        /// Unity's AddTorque, it also does not wake a sleeping body.
        /// </summary>
        public void AddTorque(float torque) { if (bodyType == RigidbodyType2D.Dynamic) angularVelocity += torque / mass * Physics2D.StepTime * Mathf.Rad2Deg; }

        /// <summary>Moves the body there at the next physics step.</summary>
        public void MovePosition(Vector2 position) { pendingPosition = position; }
        public void MoveRotation(float angle) { pendingRotation = angle; }

        public void Sleep() { _awake = false; velocity = Vector2.zero; angularVelocity = 0f; }
        public void WakeUp() { _awake = true; }
        public bool IsSleeping() { return !_awake; }
        public bool IsAwake() { return _awake; }

        internal bool Dynamic { get { return simulated && bodyType == RigidbodyType2D.Dynamic; } }

        /// <summary>One step of motion over dt seconds.</summary>
        internal void Integrate(Vector2 gravity, float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static) return;
            Vector3 pos = transform.position;
            if (pendingPosition.HasValue)
            {
                pos = new Vector3(pendingPosition.Value.x, pendingPosition.Value.y, pos.z);
                pendingPosition = null;
            }
            if (pendingRotation.HasValue)
            {
                rotation = pendingRotation.Value;
                pendingRotation = null;
            }
            // A body only sleeps through Sleep(). Unlike in Unity, a resting body never falls
            // asleep by itself.
            if (!_awake) { transform.position = pos; return; }
            Vector2 v = velocity;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                v += gravity * gravityScale * dt;
                v *= 1f / (1f + dt * drag);
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            velocity = v;
            pos += (Vector3)(v * dt);
            transform.position = pos;
            // angularDrag is never applied, so spin never slows here as it does in Unity.
            if (!freezeRotation && angularVelocity != 0f) rotation = rotation + angularVelocity * dt;
        }
    }
}
