// Stands in for UnityEngine.Physics2D: gravity, the layer collision matrix and the queries the game
// makes (Raycast, OverlapPoint, OverlapCircleAll) over the colliders of the plain 2D world.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var m = PhysicsWorld2D.s_IgnoreMatrix;
            if (ignore)
            {
                m[layer1 & 31] |= 1u << (layer2 & 31);
                m[layer2 & 31] |= 1u << (layer1 & 31);
            }
            else
            {
                m[layer1 & 31] &= ~(1u << (layer2 & 31));
                m[layer2 & 31] &= ~(1u << (layer1 & 31));
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D();
            var dir = direction.normalized;
            if (dir == Vector2.zero) return hit;
            float best = float.PositiveInfinity;
            foreach (var (collider, shape) in PhysicsWorld2D.QueryColliders(layerMask))
            {
                if (!shape.Raycast(origin, dir, distance, out var d) || d >= best) continue;
                best = d;
                hit.collider = collider;
            }
            return hit;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (var (collider, shape) in PhysicsWorld2D.QueryColliders(layerMask))
            {
                if (shape.Contains(point)) return collider;
            }
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var result = new List<Collider2D>();
            foreach (var (collider, shape) in PhysicsWorld2D.QueryColliders(layerMask))
            {
                if (shape.OverlapsCircle(point, radius)) result.Add(collider);
            }
            return result.ToArray();
        }
    }
}
