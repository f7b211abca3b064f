// Stands in for Unity's 2D physics value types and assets: ForceMode2D, RigidbodyType2D,
// CollisionDetectionMode2D, PhysicsMaterial2D, RaycastHit2D, Collision2D.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness = 0f;
        public float friction = 0.4f;

        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // What the receiver of OnCollision*2D gets: "collider" is the other one, "otherCollider" its own.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : (collider != null ? collider.gameObject : null);
        public Transform transform => rigidbody != null ? rigidbody.transform : (collider != null ? collider.transform : null);
    }
}
