// Stands in for the Unity engine's 2D physics as far as the game uses it: colliders with bounds, hit tests
// against those bounds (Physics2D.Raycast with a zero direction is a point test), and a plain simulation:
// once a frame, before Update, each active Rigidbody2D falls under gravity times its gravityScale and moves
// by its velocity; when a body's collider comes to overlap another (non-trigger) collider's bounds, both
// objects get OnCollisionEnter2D once. There is no contact response (bodies pass through each other).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        // The axis-aligned world box around the collider (rotation is not taken into account).
        public Bounds bounds
        {
            get
            {
                Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize();
                return new Bounds(center, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }

        internal virtual Vector2 LocalSize()
        {
            return new Vector2(0f, 0f);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2 LocalSize()
        {
            return size;
        }
    }

    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();

        public Rigidbody2D()
        {
            s_bodies.Add(this);
        }

        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        // A force over one physics step (0.02 s) of a body of mass 1, kept as a change of velocity.
        public void AddForce(Vector2 force)
        {
            velocity = new Vector2(velocity.x + force.x * 0.02f, velocity.y + force.y * 0.02f);
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }

        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : null; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // One step of the simulation (Host.RunFrame calls it with Time.deltaTime).
        internal static void Simulate(float step)
        {
            Rigidbody2D.s_bodies.RemoveAll(body => body.m_destroyed);
            List<Rigidbody2D> bodies = Rigidbody2D.s_bodies.FindAll(body => Lifecycle.IsLive(body.gameObject) && body.gameObject.activeInHierarchy);
            if (bodies.Count == 0 && s_contacts.Count == 0)
            {
                return;
            }
            foreach (Rigidbody2D body in bodies)
            {
                body.velocity += gravity * body.gravityScale * step;
                body.transform.position += (Vector3)(body.velocity * step);
            }

            // The colliders of moving bodies first; a pair of two moving ones is checked once, and kept both ways.
            List<Collider2D> colliders = Colliders().Where(collider => !collider.isTrigger)
                .OrderBy(collider => collider.GetComponent<Rigidbody2D>() == null).ToList();
            int moving = colliders.Count(collider => collider.GetComponent<Rigidbody2D>() != null);
            Bounds[] boxes = colliders.Select(collider => collider.bounds).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < moving; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].gameObject != colliders[j].gameObject && Overlap(boxes[i], boxes[j]))
                    {
                        touching.Add((colliders[i], colliders[j]));
                        touching.Add((colliders[j], colliders[i]));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = s_contacts;
            s_contacts = touching;
            foreach ((Collider2D to, Collider2D other) in touching.Where(pair => !before.Contains(pair)).ToList())
            {
                if (!to.m_destroyed && to.gameObject.activeInHierarchy)
                {
                    Messages.SendToObject(to.gameObject, "OnCollisionEnter2D", new Collision2D { collider = other });
                }
            }
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        // The first enabled collider of an active object that the ray from origin along direction meets
        // (direction zero: that contains origin), nearest first, then the one in front (lowest z).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            float bestZ = float.PositiveInfinity;
            foreach (Collider2D collider in Colliders())
            {
                float hitDistance;
                if (!Hits(collider.bounds, origin, direction, distance, out hitDistance))
                {
                    continue;
                }
                float z = collider.transform.position.z;
                if (hitDistance < bestDistance || (hitDistance == bestDistance && z < bestZ))
                {
                    bestDistance = hitDistance;
                    bestZ = z;
                    best = new RaycastHit2D { collider = collider };
                }
            }
            return best;
        }

        private static IEnumerable<Collider2D> Colliders()
        {
            foreach (Object found in Lifecycle.FindObjectsOfType(typeof(Collider2D)))
            {
                Collider2D collider = (Collider2D)found;
                if (collider.enabled)
                {
                    yield return collider;
                }
            }
        }

        // Slab test of the ray against the box's x/y extent.
        private static bool Hits(Bounds box, Vector2 origin, Vector2 direction, float maxDistance, out float distance)
        {
            float tMin = 0f;
            float tMax = maxDistance;
            float[] o = { origin.x, origin.y };
            float[] d = { direction.x, direction.y };
            float[] min = { box.min.x, box.min.y };
            float[] max = { box.max.x, box.max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis];
                float t2 = (max[axis] - o[axis]) / d[axis];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }
    }
}
