// Stand-in for the Unity engine (UnityEngine): 2D physics - box and capsule colliders as world boxes,
// trigger and collision enter/exit messages, Rigidbody2D gravity and velocity, resting on the ground.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world box around the collider's local box (offset, size) placed by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 half = LocalSize() / 2f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0), max = new Vector3(float.MinValue, float.MinValue, 0);
                for (int i = 0; i < 4; i++)
                {
                    var local = new Vector3(offset.x + (i % 2 == 0 ? -half.x : half.x), offset.y + (i < 2 ? -half.y : half.y), 0);
                    Vector3 w = transform.TransformPoint(local);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), 0);
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), 0);
                }
                Vector3 z = new Vector3(0, 0, transform.position.z);
                return new Bounds((min + max) / 2f + z, max - min);
            }
        }

        internal virtual Vector2 LocalSize() => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize() => size;
    }

    /// <summary>Taken as its box.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize() => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool freezeRotation;

        /// <summary>Changes the velocity by force / mass over one frame.</summary>
        public void AddForce(Vector2 force) => velocity += force / (mass <= 0 ? 1f : mass) * Engine.FrameTime;
    }

    public class Collision2D
    {
        public Collider2D collider;       // the other collider
        public GameObject gameObject;     // the other object (its body's object, else the collider's)
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Skin = 0.01f;

        // Touching pairs by (lower instance id, higher instance id, trigger).
        static Dictionary<(int, int, bool), (Collider2D a, Collider2D b)> _contacts = new Dictionary<(int, int, bool), (Collider2D, Collider2D)>();

        internal static void Reset() => _contacts.Clear();

        /// <summary>
        /// Ends the contacts of a tree that is being destroyed while its parts can still be read, as
        /// Unity sends the exits when the colliders go.
        /// </summary>
        internal static void EndContacts(GameObject go)
        {
            foreach (var pair in _contacts.ToArray())
            {
                var (a, b) = pair.Value;
                if (!InTree(a, go) && !InTree(b, go)) continue;
                _contacts.Remove(pair.Key);
                Notify(a, b, pair.Key.Item3, "Exit");
            }
        }

        static bool InTree(Component c, GameObject root)
        {
            for (var t = c.transform; t != null; t = t.parent)
                if (t == root.transform) return true;
            return false;
        }

        /// <summary>Moves the bodies, then sends enter/exit for pairs that began or ended touching.</summary>
        internal static void Step(Component[] all)
        {
            var colliders = all.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var statics = colliders.Where((c, i) => !c.isTrigger && bodies[i] == null).ToArray();

            foreach (var rb in all.OfType<Rigidbody2D>())
            {
                if (rb._destroyed || !rb.gameObject.activeInHierarchy) continue;
                Move(rb, colliders.Where((c, i) => !c.isTrigger && ReferenceEquals(bodies[i], rb)).ToArray(), statics);
            }

            var bounds = colliders.Select(c => c.bounds).ToArray();
            var now = new Dictionary<(int, int, bool), (Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra == null && rb == null) continue;
                    if (!Touch(bounds[i], bounds[j])) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    now[(a.GetInstanceID(), b.GetInstanceID(), trigger)] = (a, b);
                }

            var old = _contacts;
            _contacts = now;
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Value.a, pair.Value.b, pair.Key.Item3, "Exit");
            foreach (var pair in now)
                if (!old.ContainsKey(pair.Key)) Notify(pair.Value.Item1, pair.Value.Item2, pair.Key.Item3, "Enter");
        }

        static bool Touch(Bounds a, Bounds b) =>
            a.min.x <= b.max.x + Skin && b.min.x <= a.max.x + Skin && a.min.y <= b.max.y + Skin && b.min.y <= a.max.y + Skin;

        static void Move(Rigidbody2D rb, Collider2D[] own, Collider2D[] statics)
        {
            float dt = Time.deltaTime;
            if (rb.gravityScale > 0) rb.velocity += gravity * rb.gravityScale * dt;
            if (rb.velocity.sqrMagnitude > 0) rb.transform.position += (Vector3)(rb.velocity * dt);

            // Rest on top of solid colliders without a body (the ground).
            foreach (var mine in own)
                foreach (var ground in statics)
                {
                    Bounds m = mine.bounds, g = ground.bounds;
                    if (m.min.x >= g.max.x || m.max.x <= g.min.x) continue;
                    float depth = g.max.y - m.min.y;
                    if (depth <= 0 || m.center.y < g.center.y) continue;
                    rb.transform.position += new Vector3(0, depth, 0);
                    if (rb.velocity.y < 0) rb.velocity = new Vector2(rb.velocity.x, 0);
                }
        }

        /// <summary>The message goes to both colliders' objects (and their bodies' objects), if still active.</summary>
        static void Notify(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            Deliver(a, b, trigger, phase);
            Deliver(b, a, trigger, phase);
        }

        static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self._destroyed || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            object arg = other;
            if (!trigger)
            {
                var otherBody = other._destroyed ? null : other.attachedRigidbody;
                arg = new Collision2D { collider = other, gameObject = otherBody != null ? otherBody.gameObject : other.gameObject };
            }
            foreach (var go in targets)
                foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
                    if (!mb._destroyed) Engine.Send(mb, message, arg);   // disabled behaviours get them too, as in Unity
        }
    }
}
