// Stand-in of the Unity engine: plain 2D physics with axis-aligned boxes. Each step applies
// gravity, moves bodies by their velocity and pushes them out of the solid colliders they entered.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;

        /// <summary>
        /// Force mode adds force times deltaTime as if mass were 1, since this body has no mass,
        /// unlike Unity, which divides by the body's mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual (Vector2 min, Vector2 max) Box => (transform.position, transform.position);
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        internal bool Live => !destroyed && isActiveAndEnabled;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal override (Vector2 min, Vector2 max) Box
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = transform.position + Vector3.Scale(s, offset);
                var half = new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2);
                return (c - half, c + half);
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D a, Collider2D b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }

        internal static void Reset()
        {
            ignored.Clear();
            triggers.Clear();
            contacts.Clear();
        }

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject o in Engine.objects.ToArray())
                foreach (Component c in o.components) if (c is Collider2D col && col.Live) list.Add(col);
            return list;
        }

        static float Overlap(float aMin, float aMax, float bMin, float bMax) => System.Math.Min(aMax, bMax) - System.Math.Max(aMin, bMin);

        static bool Overlaps((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b)
        {
            return Overlap(a.min.x, a.max.x, b.min.x, b.max.x) > 0 && Overlap(a.min.y, a.max.y, b.min.y, b.max.y) > 0;
        }

        internal static void Step()
        {
            List<Collider2D> all = Colliders();
            var newContacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D body in all.ToArray())
            {
                Rigidbody2D rb = body.attachedRigidbody;
                // A body moves and is pushed out only through the first Collider2D on its object;
                // further colliders on that object are skipped as bodies, unlike Unity, where all
                // of a body's colliders take part.
                if (rb == null || body != body.gameObject.GetComponent<Collider2D>()) continue;
                rb.velocity += gravity * rb.gravityScale * Time.deltaTime;
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
                if (body.isTrigger) continue;
                foreach (Collider2D other in all)
                {
                    if (other.isTrigger || other.gameObject == body.gameObject || ignored.Contains((body, other))) continue;
                    var (a, b) = (body.Box, other.Box);
                    float dx = Overlap(a.min.x, a.max.x, b.min.x, b.max.x), dy = Overlap(a.min.y, a.max.y, b.min.y, b.max.y);
                    if (dx <= 0 || dy <= 0) continue;
                    newContacts.Add((body, other));
                    if (dx < dy)
                    {
                        float sign = a.min.x + a.max.x < b.min.x + b.max.x ? -1 : 1;
                        rb.transform.position += new Vector3(sign * dx, 0);
                        if (rb.velocity.x * sign < 0) rb.velocity.x = 0;
                    }
                    else
                    {
                        float sign = a.min.y + a.max.y < b.min.y + b.max.y ? -1 : 1;
                        rb.transform.position += new Vector3(0, sign * dy);
                        if (rb.velocity.y * sign < 0) rb.velocity.y = 0;
                    }
                }
            }
            // Contacts produce only enter messages; OnCollisionStay2D and OnCollisionExit2D, which
            // Unity sends, are never sent here.
            foreach (var (a, b) in newContacts)
            {
                if (contacts.Contains((a, b))) continue;
                a.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b }, false);
                b.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a }, false);
            }
            contacts = newContacts;

            var newTriggers = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || ignored.Contains((a, b))) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (Overlaps(a.Box, b.Box)) newTriggers.Add((a, b));
                }
            }
            foreach (var (a, b) in newTriggers)
            {
                string message = triggers.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (a.Live && b.Live) { a.SendMessage(message, b, false); b.SendMessage(message, a, false); }
            }
            foreach (var (a, b) in triggers)
            {
                if (newTriggers.Contains((a, b)) || !a.Live || !b.Live) continue;
                a.SendMessage("OnTriggerExit2D", b, false);
                b.SendMessage("OnTriggerExit2D", a, false);
            }
            triggers = newTriggers;
        }

        static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        /// <summary>
        /// The angle argument is ignored, so the box is always axis-aligned, unlike Unity, which
        /// rotates it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            var box = (point - size * 0.5f, point + size * 0.5f);
            return Colliders().Find(c => InMask(c, layerMask) && Overlaps(box, c.Box));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().FindAll(c =>
            {
                var (min, max) = c.Box;
                var closest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                return InMask(c, layerMask) && (closest - point).magnitude <= radius;
            }).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = float.MaxValue };
            float length = direction.magnitude;
            if (length == 0) return new RaycastHit2D();
            Vector2 d = direction * (1 / length);
            foreach (Collider2D c in Colliders())
            {
                if (!InMask(c, layerMask)) continue;
                var (min, max) = c.Box;
                float enter = 0, exit = distance;
                bool miss = false;
                foreach (var (o, v, lo, hi) in new[] { (origin.x, d.x, min.x, max.x), (origin.y, d.y, min.y, max.y) })
                {
                    if (v == 0) { miss |= o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                }
                if (!miss && enter <= exit && enter < hit.distance)
                {
                    hit = new RaycastHit2D { collider = c, distance = enter };
                }
            }
            return hit.collider == null ? new RaycastHit2D() : hit;
        }
    }
}
