// Stand-in for the engine's physics module (UnityEngine): colliders are boxes for ray queries and bounds,
// rigidbodies are integrated as plain kinematics once per fixed step (forces, damping, gravity onto a flat ground
// at y = 0, no collision solving), wheel colliders report pose and rpm and push their body when a script drives them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezeRotation = 112
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        internal bool Live => this && enabled && gameObject.activeInHierarchy;

        /// <summary>World-space box around the collider's local box (center and size, scaled and rotated).</summary>
        public Bounds bounds
        {
            get
            {
                var t = transform; Vector3 c = LocalCenter, e = LocalSize * 0.5f;
                var b = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        /// <summary>Ray test against the collider's oriented box; distance is in world units.</summary>
        internal bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            var t = transform; distance = 0; normal = Vector3.zero;
            Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + dir) - o;
            float scale = d.magnitude;
            var box = new Bounds(LocalCenter, LocalSize);
            if (scale < 1e-9f || box.Contains(o) || !box.IntersectRay(new Ray(o, d), out float local)) return false;
            distance = local / scale;
            Vector3 p = (o + d / scale * local - box.center), ext = box.extents, n = Vector3.zero;
            float best = -1;
            for (int i = 0; i < 3; i++)
            {
                float r = ext[i] > 1e-9f ? Mathf.Abs(p[i]) / ext[i] : 0;
                if (r > best) { best = r; n = Vector3.zero; n[i] = Mathf.Sign(p[i]); }
            }
            normal = t.TransformDirection(n).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class WheelCollider : Collider
    {
        static readonly HashSet<WheelCollider> driven = new();
        float motor, brake, steer, spin, spinTime;
        public float radius { get; set; } = 0.5f;
        public float mass { get; set; } = 20f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; } = new() { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new() { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
        public float forceAppPointDistance { get; set; }
        public float wheelDampingRate { get; set; } = 0.25f;
        public Vector3 center { get; set; }
        /// <summary>Setting torque or steering marks the wheel as script-driven: it then pushes and steers its rigidbody.</summary>
        public float motorTorque { get => motor; set { motor = value; driven.Add(this); } }
        public float brakeTorque { get => brake; set { brake = value; driven.Add(this); } }
        public float steerAngle { get => steer; set { steer = value; driven.Add(this); } }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 0.5f, radius * 2f, radius * 2f);
        Vector3 Heading => Quaternion.AngleAxis(steer, transform.up) * transform.forward;

        /// <summary>Revolutions per minute from the body's velocity along the wheel's heading and the radius.</summary>
        public float rpm
        {
            get
            {
                var rb = attachedRigidbody;
                if (rb == null || radius <= 0) return 0;
                return Vector3.Dot(rb.GetPointVelocity(transform.position), Heading) / (2f * Mathf.PI * radius) * 60f;
            }
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            float now = Time.time;
            spin = Mathf.Repeat(spin + rpm * 6f * (now - spinTime), 360f);
            spinTime = now;
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.Euler(spin, steer, 0f);
        }

        protected internal override void OnCloned(Object source) { if (((WheelCollider)source).Driven) driven.Add(this); }
        bool Driven => driven.Contains(this);

        /// <summary>Bicycle model for script-driven wheels: drive and brake along the body's forward, each wheel's force held
        /// within its grip (forward friction extremum times stiffness on its share of the weight), no side slip, yaw from
        /// steering within the sideways grip.</summary>
        internal static void Drive(float dt)
        {
            driven.RemoveWhere(w => !w);
            foreach (var g in driven.Where(w => w.Live).GroupBy(w => w.attachedRigidbody))
            {
                var rb = g.Key;
                if (rb == null || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                var wheels = rb.GetComponentsInChildren<WheelCollider>().Where(w => w.Live).ToArray();
                Transform t = rb.transform; Vector3 fwd = t.forward, up = t.up, v = rb.linearVelocity;
                float vf = Vector3.Dot(v, fwd), force = 0, brakeForce = 0, steerSum = 0, sideGrip = 0, lo = float.MaxValue, hi = float.MinValue;
                int steered = 0;
                float m = Mathf.Max(rb.mass, 0.001f), load = m * Physics.gravity.magnitude / wheels.Length;
                foreach (var w in wheels)
                {
                    float r = Mathf.Max(w.radius, 0.01f), grip = w.forwardFriction.extremumValue * w.forwardFriction.stiffness * load;
                    force += Mathf.Clamp(w.motor / r, -grip, grip); brakeForce += Mathf.Min(Mathf.Abs(w.brake) / r, grip);
                    if (w.steer != 0) { steerSum += w.steer; steered++; }
                    sideGrip += w.sidewaysFriction.extremumValue * w.sidewaysFriction.stiffness / wheels.Length;
                    float along = Vector3.Dot(w.transform.position - t.position, fwd);
                    lo = Mathf.Min(lo, along); hi = Mathf.Max(hi, along);
                }
                vf += force / m * dt;
                vf = Mathf.MoveTowards(vf, 0, brakeForce / m * dt);
                rb.linearVelocity = fwd * vf + up * Vector3.Dot(v, up);
                float wheelbase = hi - lo;
                if (wheelbase > 0.1f)
                {
                    // Straight wheels hold the heading; the turn's side acceleration (speed times yaw rate) stays within the tyres' grip.
                    float yaw = vf * Mathf.Tan((steered > 0 ? steerSum / steered : 0) * Mathf.Deg2Rad) / wheelbase;
                    float yawGrip = sideGrip * Physics.gravity.magnitude / Mathf.Max(Mathf.Abs(vf), 0.1f);
                    yaw = Mathf.Clamp(yaw, -yawGrip, yawGrip);
                    var w0 = rb.angularVelocity;
                    rb.angularVelocity = w0 - up * Vector3.Dot(w0, up) + up * yaw;
                }
            }
        }
    }

    public class Rigidbody : Component
    {
        static readonly List<Rigidbody> all = new();
        static Rigidbody() { Engine.FixedStep += Physics.Step; }
        public Rigidbody() { all.Add(this); }
        protected internal override void OnCloned(Object source) { if (!all.Contains(this)) all.Add(this); }

        Vector3 velocity, angular, accel, angAccel;
        bool sleeping;
        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get => velocity; set { velocity = value; sleeping = false; } }
        public Vector3 angularVelocity { get => angular; set { angular = value; sleeping = false; } }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public RigidbodyConstraints constraints { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>The body's inertia is taken as mass times one square metre about every axis.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: angAccel += torque / Mathf.Max(mass, 1e-6f); break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: angular += torque / Mathf.Max(mass, 1e-6f); break;
                default: angular += torque; break;
            }
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angular, worldPoint - worldCenterOfMass);
        public void MovePosition(Vector3 p) => position = p;
        public void WakeUp() => sleeping = false;

        internal static void StepAll(float dt)
        {
            all.RemoveAll(r => !r);
            foreach (var r in all.ToArray()) r.Integrate(dt);
        }

        void Integrate(float dt)
        {
            Vector3 a = accel, aa = angAccel;
            accel = angAccel = Vector3.zero;
            if (!gameObject.activeInHierarchy || isKinematic || sleeping) return;
            var c = constraints;
            Vector3 v = velocity + a * dt;
            if (useGravity) v += Physics.gravity * dt;
            v *= 1f / (1f + linearDamping * dt);
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            Vector3 w = (angular + aa * dt) * (1f / (1f + angularDamping * dt));
            if ((c & RigidbodyConstraints.FreezeRotation) != 0)
            {
                var t = transform; var lw = t.InverseTransformDirection(w);
                if ((c & RigidbodyConstraints.FreezeRotationX) != 0) lw.x = 0;
                if ((c & RigidbodyConstraints.FreezeRotationY) != 0) lw.y = 0;
                if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) lw.z = 0;
                w = t.TransformDirection(lw);
            }
            Vector3 p = position + v * dt;
            if (useGravity && p.y < 0f) { p.y = 0f; if (v.y < 0f) v.y = 0f; }
            velocity = v; angular = w;
            if (p != position) position = p;
            if (w.sqrMagnitude > 1e-12f) rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * rotation;
        }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Collider collider => hitCollider;
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Transform transform => hitCollider != null ? hitCollider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>Built by the host to send OnCollisionEnter messages (no collisions are detected here).</summary>
    public class Collision
    {
        public Collision(Collider other, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            collider = other; this.relativeVelocity = relativeVelocity; this.contacts = contacts ?? Array.Empty<ContactPoint>();
        }
        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static void SyncTransforms() { }

        /// <summary>Runs once per fixed step after the scripts' FixedUpdate: wheels push their bodies, then bodies move.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            WheelCollider.Drive(dt);
            Rigidbody.StepAll(dt);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Cast(origin, direction, out hitInfo, maxDistance, layerMask, queriesHitTriggers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
            => Cast(origin, direction, out hitInfo, maxDistance, layerMask, Triggers(query));
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
            => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, Triggers(query));

        static bool Triggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q != QueryTriggerInteraction.Ignore && queriesHitTriggers);

        /// <summary>Nearest hit among enabled colliders in the mask (wheel colliders excluded); a ray starting inside a collider does not hit it.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, bool triggers)
        {
            hit = default;
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c is WheelCollider || !c.enabled || (c.isTrigger && !triggers) || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (!c.Cast(origin, dir, out float d, out Vector3 n) || d > best) continue;
                best = d; found = true;
                hit = new RaycastHit { hitCollider = c, distance = d, point = origin + dir * d, normal = n };
            }
            return found;
        }
    }
}
