// Stands in for Unity's 2D physics value types and assets: ForceMode2D, RigidbodyType2D,
// CollisionDetectionMode2D, PhysicsMaterial2D, RaycastHit2D, Collision2D.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness = 0f;
        public float friction = 0.4f;

        public PhysicsMaterial2D() { }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // What the receiver of OnCollision*2D gets: "collider" is the other one.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : (collider != null ? collider.gameObject : null);
        public Transform transform => rigidbody != null ? rigidbody.transform : (collider != null ? collider.transform : null);
    }
}
