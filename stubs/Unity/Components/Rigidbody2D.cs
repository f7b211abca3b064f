// Stands in for UnityEngine.Rigidbody2D: a body the plain 2D world (PhysicsWorld2D) moves on the fixed step.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public bool simulated = true;
        public CollisionDetectionMode2D collisionDetectionMode = CollisionDetectionMode2D.Discrete;

        private float m_Mass = 1f;
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;

        // Accumulated continuous force, applied and cleared on the next physics step.
        internal Vector2 m_Force;

        // Working state of the current physics step.
        internal Vector2 m_Pos;
        internal bool m_InStep;
        internal bool m_Moved;
        internal object m_Cluster;       // PhysicsWorld2D.Cluster: the bodies joined to this one
        internal Vector2 m_ContactImpulse;  // impulse taken from contacts this substep (for joint loads)
        internal Vector2 m_SupportImpulse;  // of which from what holds it up (ground, bodies below)
        internal int m_SupportCount;        // contacts holding it up

        public float mass
        {
            get => m_Mass;
            set => m_Mass = value > 0.0001f ? value : 0.0001f;
        }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 position
        {
            get => (Vector2)transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / m_Mass;
            else m_Force += force;
        }

        internal bool IsDynamic => m_BodyType == RigidbodyType2D.Dynamic;

        internal override void OnStandInAdded()
        {
            m_Force = Vector2.zero;
            m_Cluster = null;
            PhysicsWorld2D.Add(this);
        }
        internal override void OnStandInDestroyed() => PhysicsWorld2D.Remove(this);
    }
}
