// Stands in for the Unity engine's 2D physics as far as the game uses it: colliders with bounds, hit tests
// against those bounds (Physics2D.Raycast with a zero direction is a point test), and a Rigidbody2D that
// only keeps the force it is given. Nothing is simulated.
using System;
using System.Collections.Generic;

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
        public Vector2 velocity { get; set; }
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
