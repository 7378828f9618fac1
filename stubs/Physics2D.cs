// Stand-in for Unity's 2D physics: bodies moved by gravity and forces (every mass is 1), boxes that overlap,
// triggers, collision messages and the push out of an overlap. No rotation or bounce; a body standing on a box stops sliding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            float share = mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime;
            velocity = new Vector2(velocity.x + force.x * share, velocity.y + force.y * share);
        }
    }

    public class ConstantForce2D : Behaviour
    {
        public Vector2 force;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    // Its shape is never set here, so it touches nothing.
    public class PolygonCollider2D : Collider2D
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        // Unknown names become the project's next layer, as its settings would list them.
        public static int NameToLayer(string name)
        {
            // Unity instead returns -1 for a name that is not defined, and never adds a layer.
            if (!layers.Contains(name))
                layers.Add(name);
            return layers.IndexOf(name);
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Only box colliders collide or are hit here; Unity tests every collider shape.
        /// </summary>
        static List<BoxCollider2D> Boxes() => Host.Live().SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(b => b.enabled).ToList();

        static void Bounds(BoxCollider2D box, out Vector2 min, out Vector2 max)
        {
            var scale = box.transform.lossyScale;
            var position = box.transform.position;
            float cx = position.x + box.offset.x * scale.x, cy = position.y + box.offset.y * scale.y;
            float hx = Math.Abs(box.size.x * scale.x) / 2, hy = Math.Abs(box.size.y * scale.y) / 2;
            min = new Vector2(cx - hx, cy - hy);
            max = new Vector2(cx + hx, cy + hy);
        }

        // How far a overlaps b, and the way out for a: along the axis of least overlap, pointing from b to a.
        static bool Overlap(BoxCollider2D a, BoxCollider2D b, out Vector2 normal, out float depth)
        {
            Bounds(a, out var aMin, out var aMax);
            Bounds(b, out var bMin, out var bMax);
            float dx = Math.Min(aMax.x, bMax.x) - Math.Max(aMin.x, bMin.x);
            float dy = Math.Min(aMax.y, bMax.y) - Math.Max(aMin.y, bMin.y);
            bool alongX = dx < dy;
            float side = alongX ? aMin.x + aMax.x - bMin.x - bMax.x : aMin.y + aMax.y - bMin.y - bMax.y;
            normal = alongX ? new Vector2(side < 0 ? -1 : 1, 0) : new Vector2(0, side < 0 ? -1 : 1);
            depth = alongX ? dx : dy;
            return dx > 0 && dy > 0;
        }

        internal static void Step()
        {
            foreach (var rigid in Host.Live().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                var constant = rigid.GetComponent<ConstantForce2D>();
                rigid.AddForce(new Vector2(gravity.x * rigid.gravityScale, gravity.y * rigid.gravityScale));
                if (constant != null && constant.enabled)
                    rigid.AddForce(constant.force);
                rigid.transform.position += (Vector3)rigid.velocity * Time.fixedDeltaTime;
            }

            var boxes = Boxes();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in boxes.Where(b => b.GetComponent<Rigidbody2D>() != null).ToList())
            {
                foreach (var other in boxes)
                {
                    if (other.gameObject == body.gameObject || !Overlap(body, other, out var normal, out var depth))
                        continue;
                    now.Add((body, other));
                    // Only Enter messages are sent; Unity also sends Stay and Exit messages while
                    // pairs touch and after they part.
                    if (!touching.Contains((body, other)))
                    {
                        if (body.isTrigger || other.isTrigger)
                        {
                            Host.Send(body.gameObject, "OnTriggerEnter2D", other);
                            Host.Send(other.gameObject, "OnTriggerEnter2D", body);
                        }
                        else
                        {
                            Host.Send(body.gameObject, "OnCollisionEnter2D", new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { normal = normal } } });
                            Host.Send(other.gameObject, "OnCollisionEnter2D", new Collision2D { collider = body, contacts = new[] { new ContactPoint2D { normal = new Vector2(-normal.x, -normal.y) } } });
                        }
                    }
                    if (body.enabled && other.enabled && !body.isTrigger && !other.isTrigger && Overlap(body, other, out normal, out depth))
                    {
                        // Only this body is pushed out, even when the other also has a
                        // Rigidbody2D; Unity shares the correction between two dynamic bodies by
                        // mass.
                        body.transform.position += (Vector3)normal * depth;
                        var rigid = body.GetComponent<Rigidbody2D>();
                        float into = rigid.velocity.x * normal.x + rigid.velocity.y * normal.y;
                        if (into < 0)
                            rigid.velocity = new Vector2(rigid.velocity.x - normal.x * into, rigid.velocity.y - normal.y * into);
                        if (normal.y > 0)
                            rigid.velocity = new Vector2(0, rigid.velocity.y);
                    }
                }
            }
            touching = now;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            BoxCollider2D hit = null;
            float nearest = float.MaxValue;
            foreach (var box in Boxes().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                Bounds(box, out var min, out var max);
                float enter = 0, leave = 1;
                if (Slab(start.x, end.x - start.x, min.x, max.x, ref enter, ref leave) && Slab(start.y, end.y - start.y, min.y, max.y, ref enter, ref leave) && enter < nearest)
                {
                    nearest = enter;
                    hit = box;
                }
            }
            return new RaycastHit2D { collider = hit };
        }

        static bool Slab(float from, float along, float min, float max, ref float enter, ref float leave)
        {
            if (along == 0)
                return from >= min && from <= max;
            float t1 = (min - from) / along, t2 = (max - from) / along;
            enter = Math.Max(enter, Math.Min(t1, t2));
            leave = Math.Min(leave, Math.Max(t1, t2));
            return enter <= leave;
        }
    }
}
