// Stands in for UnityEngine.Joint2D and FixedJoint2D: the body of its GameObject moves as one with the
// connected body (or stays in its place in the world, with no connected body), keeping their offset,
// until the force the joint passes on in a frame exceeds breakForce; then it sends OnJointBreak2D(Joint2D)
// and is destroyed. Jointed bodies do not collide with each other.
namespace UnityEngine
{
    public abstract class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;

        internal Vector2 m_ImpulseSum;    // impulse the joint passed on during this frame
        internal bool m_Broken;

        internal override void OnStandInAdded()
        {
            m_Broken = false;
            m_ImpulseSum = Vector2.zero;
            PhysicsWorld2D.Add(this);
        }

        internal override void OnStandInDestroyed() => PhysicsWorld2D.Remove(this);
    }

    public class FixedJoint2D : Joint2D
    {
    }
}
