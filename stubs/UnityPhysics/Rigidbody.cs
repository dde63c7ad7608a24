// Stands in for Unity's Rigidbody: a body moved by forces, gravity and drag each fixed step, which rolls, bounces and sleeps.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag = 0, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;

        Vector3 pendingChange, restPosition;
        Quaternion pendingRotation;
        bool rotationPending, asleep;
        int slowSteps;

        public Rigidbody() { Physics.bodies.Add(this); }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            pendingChange += mode switch
            {
                ForceMode.Force => force * (dt / mass),
                ForceMode.Impulse => force / mass,
                ForceMode.Acceleration => force * dt,
                _ => force,
            };
        }

        public void MoveRotation(Quaternion rot)
        {
            pendingRotation = rot;
            rotationPending = true;
        }

        static bool Zero(Vector3 v) => v.x == 0 && v.y == 0 && v.z == 0;

        internal void Step(float dt)
        {
            if (rotationPending)
            {
                transform.rotation = pendingRotation;
                rotationPending = false;
            }
            SphereCollider sphere = GetComponent<SphereCollider>();
            if (sphere != null && !sphere.enabled) sphere = null;
            if (isKinematic)
            {
                asleep = false;
                pendingChange = Vector3.zero;
                if (sphere != null) Physics.Triggers(sphere, sphere.worldCenter, sphere.worldRadius);
                return;
            }
            Vector3 pos = transform.position;
            if (asleep)
            {
                bool disturbed = !Zero(velocity) || !Zero(angularVelocity) || !Zero(pendingChange) || !Zero(pos - restPosition);
                if (!disturbed && sphere != null)
                {
                    Physics.Probe(this, sphere.worldCenter, sphere.worldRadius, out bool supported, out float deepest);
                    disturbed = !supported || deepest > 0.01f;
                }
                if (!disturbed)
                {
                    if (sphere != null) Physics.Triggers(sphere, sphere.worldCenter, sphere.worldRadius);
                    return;
                }
                asleep = false;
            }

            velocity += pendingChange;
            pendingChange = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Math.Max(0, 1 - drag * dt);
            angularVelocity *= Math.Max(0, 1 - angularDrag * dt);

            bool grounded = false;
            // Only an enabled SphereCollider on this same object makes the body collide, so a body
            // with a box collider or with colliders on its children moves through everything,
            // unlike in Unity.
            if (sphere == null) pos += velocity * dt;
            else
            {
                float r = sphere.worldRadius;
                Vector3 offset = sphere.worldCenter - pos;
                int steps = Math.Clamp((int)Math.Ceiling(velocity.magnitude * dt / (0.5f * Math.Max(r, 0.05f))), 1, 64);
                float h = dt / steps;
                Vector3 ground = Vector3.up;
                for (int i = 0; i < steps; i++)
                {
                    Vector3 c = pos + offset + velocity * h;
                    if (Physics.Collide(this, ref c, r, ref velocity, ref ground)) grounded = true;
                    pos = c - offset;
                    Physics.Triggers(sphere, c, r);
                }
                if (grounded)
                {
                    Roll(ground, dt);
                    // angularVelocity is set to match the rolling but never turns the transform,
                    // while Unity rotates the body by it each step.
                    angularVelocity = Vector3.Cross(ground, velocity) / r;
                }
            }
            transform.position = pos;

            slowSteps = grounded && velocity.magnitude < Physics.SleepSpeed ? slowSteps + 1 : 0;
            if (slowSteps >= Physics.SleepSteps)
            {
                velocity = angularVelocity = Vector3.zero;
                asleep = true;
                restPosition = pos;
                slowSteps = 0;
            }
        }

        void Roll(Vector3 ground, float dt)
        {
            Vector3 along = velocity - ground * Vector3.Dot(velocity, ground);
            float speed = along.magnitude;
            if (speed <= 0) return;
            float slowed = Math.Max(0, speed - (Physics.RollingDeceleration + Physics.RollingDamping * speed) * dt);
            velocity += along * (slowed / speed - 1);
        }
    }
}
