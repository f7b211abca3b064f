// Stands in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and CapsuleCollider2D:
// simple world-space shapes (circles, and boxes as axis-aligned rectangles) for PhysicsWorld2D.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        internal int m_Id;

        // The body this collider moves with: the nearest Rigidbody2D on itself or a parent (null = static).
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // The shape's box in the plane z = 0 (so that Contains works with 2D points).
        public Bounds bounds
        {
            get
            {
                var s = GetWorldShape();
                return new Bounds(new Vector3(s.Center.x, s.Center.y, 0f), new Vector3(s.Half.x * 2f, s.Half.y * 2f, 0f));
            }
        }

        internal abstract Shape2D GetWorldShape();

        // Half extents of a rectangle of local size, scaled and turned by the transform, as an axis-aligned box.
        internal Vector2 WorldHalfExtents(Vector2 localSize)
        {
            var scale = transform.lossyScale;
            float hx = Mathf.Abs(localSize.x * scale.x) * 0.5f;
            float hy = Mathf.Abs(localSize.y * scale.y) * 0.5f;
            float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
            float c = Mathf.Abs(Mathf.Cos(angle)), s = Mathf.Abs(Mathf.Sin(angle));
            return new Vector2(hx * c + hy * s, hx * s + hy * c);
        }

        internal Vector2 WorldCenter => (Vector2)transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));

        internal override void OnStandInAdded() => PhysicsWorld2D.Add(this);
        internal override void OnStandInDestroyed() => PhysicsWorld2D.Remove(this);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape2D GetWorldShape() => Shape2D.Box(WorldCenter, WorldHalfExtents(size));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D GetWorldShape()
        {
            var scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return Shape2D.Circle(WorldCenter, r);
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        internal override Shape2D GetWorldShape() => Shape2D.Box(WorldCenter, WorldHalfExtents(size));
    }

    // A world-space shape: a circle, or an axis-aligned box given by its half extents.
    internal struct Shape2D
    {
        public bool IsCircle;
        public Vector2 Center;
        public Vector2 Half;
        public float Radius;

        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { IsCircle = true, Center = c, Radius = r, Half = new Vector2(r, r) };
        public static Shape2D Box(Vector2 c, Vector2 half) => new Shape2D { IsCircle = false, Center = c, Half = half };

        public float MinX => Center.x - Half.x;
        public float MaxX => Center.x + Half.x;

        public Shape2D Moved(Vector2 delta)
        {
            var s = this;
            s.Center += delta;
            return s;
        }

        public bool Contains(Vector2 p)
        {
            if (IsCircle) return (p - Center).sqrMagnitude <= Radius * Radius;
            return Mathf.Abs(p.x - Center.x) <= Half.x && Mathf.Abs(p.y - Center.y) <= Half.y;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            if (IsCircle) return (c - Center).sqrMagnitude <= (r + Radius) * (r + Radius);
            var q = new Vector2(Mathf.Clamp(c.x, Center.x - Half.x, Center.x + Half.x), Mathf.Clamp(c.y, Center.y - Half.y, Center.y + Half.y));
            return (q - c).sqrMagnitude <= r * r;
        }

        // Penetration depth (negative = gap) and the normal pointing from a to b.
        public static void Collide(in Shape2D a, in Shape2D b, out Vector2 normal, out float penetration)
        {
            if (a.IsCircle && b.IsCircle)
            {
                var d = b.Center - a.Center;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : new Vector2(0f, 1f);
                penetration = a.Radius + b.Radius - dist;
                return;
            }
            if (!a.IsCircle && !b.IsCircle)
            {
                float dx = b.Center.x - a.Center.x, dy = b.Center.y - a.Center.y;
                float px = a.Half.x + b.Half.x - Mathf.Abs(dx);
                float py = a.Half.y + b.Half.y - Mathf.Abs(dy);
                if (px < py) { normal = new Vector2(dx < 0f ? -1f : 1f, 0f); penetration = px; }
                else { normal = new Vector2(0f, dy < 0f ? -1f : 1f); penetration = py; }
                return;
            }
            if (a.IsCircle)
            {
                CircleBox(a, b, out normal, out penetration);
                return;
            }
            CircleBox(b, a, out normal, out penetration);
            normal = -normal;
        }

        // Normal points from the circle to the box.
        private static void CircleBox(in Shape2D c, in Shape2D box, out Vector2 normal, out float penetration)
        {
            float minX = box.Center.x - box.Half.x, maxX = box.Center.x + box.Half.x;
            float minY = box.Center.y - box.Half.y, maxY = box.Center.y + box.Half.y;
            var p = c.Center;
            bool inside = p.x > minX && p.x < maxX && p.y > minY && p.y < maxY;
            if (!inside)
            {
                var q = new Vector2(Mathf.Clamp(p.x, minX, maxX), Mathf.Clamp(p.y, minY, maxY));
                var d = q - p;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : new Vector2(0f, -1f);
                penetration = c.Radius - dist;
                return;
            }
            float dl = p.x - minX, dr = maxX - p.x, db = p.y - minY, dt = maxY - p.y;
            float m = Mathf.Min(Mathf.Min(dl, dr), Mathf.Min(db, dt));
            if (m == dl) normal = new Vector2(1f, 0f);
            else if (m == dr) normal = new Vector2(-1f, 0f);
            else if (m == db) normal = new Vector2(0f, 1f);
            else normal = new Vector2(0f, -1f);
            penetration = c.Radius + m;
        }

        // Distance along a ray (normalized dir) to this shape; a ray starting inside hits at 0.
        public bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            if (Contains(origin)) return true;
            if (IsCircle)
            {
                var m = origin - Center;
                float b = Vector2.Dot(m, dir);
                float c = m.sqrMagnitude - Radius * Radius;
                if (c > 0f && b > 0f) return false;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f) t = 0f;
                if (t > maxDistance) return false;
                distance = t;
                return true;
            }
            float tmin = 0f, tmax = maxDistance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? Center.x - Half.x : Center.y - Half.y;
                float hi = axis == 0 ? Center.x + Half.x : Center.y + Half.y;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }
}
