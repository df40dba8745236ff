// Stand-in for the Unity engine's physics: box colliders as world boxes, Physics.Raycast against them, trigger entry checked
// each frame, CharacterController.Move with OnControllerColliderHit, and Rigidbody as plain data (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        // The collider's box in its transform's local space.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = size = Vector3.zero; return false; }
        internal bool WorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            if (!LocalBox(out var c, out var s)) return false;
            var t = transform; bool first = true;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(c + Vector3.Scale(s / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                if (first) { min = max = p; first = false; } else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
            return true;
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!LocalBox(out var c, out var s)) return false;
            var t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformVector(ray.direction);
            // Starting tmin at 0 makes a ray whose origin lies inside the box hit at distance 0,
            // unlike Unity, where a raycast does not detect a collider its origin is inside.
            float tmin = 0, tmax = maxDistance; int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float lo = c[i] - s[i] / 2, hi = c[i] + s[i] / 2;
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            var n = Vector3.zero; if (axis >= 0) n[axis] = d[axis] > 0 ? -1 : 1;
            hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = this, normal = t.TransformDirection(n).normalized };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        internal static IEnumerable<Collider> Colliders() { return Object.FindObjectsOfType<Collider>().Where(c => c.enabled); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var r = new List<RaycastHit>();
            foreach (var c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var h, maxDistance)) r.Add(h);
            // Hits come back sorted nearest first here, while Unity documents the order of
            // RaycastAll results as undefined.
            return r.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static void ResetState() { touching.Clear(); }
        static bool Overlap((bool has, Vector3 min, Vector3 max) a, (bool has, Vector3 min, Vector3 max) b)
        {
            if (!a.has || !b.has) return false;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }
        // The message, with its argument, to the live behaviours on the component's object.
        internal static void Tell(Component to, string message, object arg)
        {
            foreach (var c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, message, new object[] { arg });
        }
        // Once a frame: a pair (one side a trigger) that starts overlapping gets OnTriggerEnter on both sides, OnTriggerExit when it parts.
        internal static void CheckTriggers()
        {
            var cols = Colliders().ToList();
            // Each collider's world box, worked out once a frame.
            var boxes = cols.Select(c => (has: c.WorldBox(out var min, out var max), min, max)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Only the world boxes and the trigger flag decide here: unlike Unity, neither
                    // collider needs a Rigidbody, and the layer collision settings are not
                    // consulted.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(boxes[i], boxes[j])) now.Add((a, b));
                }
            foreach (var p in now)
                if (!touching.Contains(p)) { Tell(p.Item1, "OnTriggerEnter", p.Item2); Tell(p.Item2, "OnTriggerEnter", p.Item1); }
            foreach (var p in touching)
                if (!now.Contains(p) && p.Item1 && p.Item2) { Tell(p.Item1, "OnTriggerExit", p.Item2); Tell(p.Item2, "OnTriggerExit", p.Item1); }
            touching = now;
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezeRotation = 112
    }
    public sealed class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }

    // Moves its transform freely; ending inside a solid collider calls OnControllerColliderHit on the mover's behaviours.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f;
        /// <summary>
        /// In Unity a CharacterController is a capsule, but here it is the capsule's bounding box,
        /// so its corners report contacts that a capsule would not.
        /// </summary>
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); return true; }
        public CollisionFlags Move(Vector3 motion)
        {
            var t = transform;
            // Unlike Unity, which stops the controller at colliders and slides it along them, the
            // full motion is applied and overlaps are only reported afterwards.
            t.position += motion;
            var flags = CollisionFlags.None;
            var mid = t.TransformPoint(center);
            foreach (var c in Physics.Colliders().ToList())
            {
                if (c == this || c.isTrigger || c.gameObject == gameObject || !Overlaps(c, out var min, out var max)) continue;
                var f = max.y <= mid.y ? CollisionFlags.Below : min.y >= mid.y ? CollisionFlags.Above : CollisionFlags.Sides;
                flags |= f;
                var p = Vector3.Min(Vector3.Max(mid, min), max);
                var hit = new ControllerColliderHit
                {
                    controller = this, collider = c, point = p, normal = (mid - p).normalized, moveDirection = motion.normalized, moveLength = motion.magnitude
                };
                Physics.Tell(this, "OnControllerColliderHit", hit);
            }
            return flags;
        }
        // Whether the boxes overlap (touching is not enough); bmin/bmax: c's world box.
        bool Overlaps(Collider c, out Vector3 bmin, out Vector3 bmax)
        {
            bmin = bmax = Vector3.zero;
            if (!WorldBox(out var amin, out var amax) || !c.WorldBox(out bmin, out bmax)) return false;
            return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
        }
    }
}
