// Stands in for Unity's 2D physics engine (Box2D): a plain world, not a full solver (no rotation from
// contacts). Each frame, in Engine.FixedStepHooks (in substeps for fast bodies), it moves the simulated
// bodies (gravity x gravityScale, forces, drag), moves jointed bodies as one group, finds overlapping
// colliders of different bodies whose layers collide, sends OnCollisionEnter2D/Stay2D/Exit2D and
// OnTriggerEnter2D/Stay2D/Exit2D (to the collider's GameObject and to the GameObject of its Rigidbody2D),
// and pushes touching bodies apart, stopping or bouncing them. Enter messages go out before the push,
// so handlers see the speed of the impact.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class PhysicsWorld2D
    {
        private const float Skin = 0.01f;           // gap under which two colliders still count as touching
        private const int Iterations = 4;           // passes of contact solving per substep
        private const int MaxSubsteps = 12;
        private const float BounceThreshold = 1f;   // below this approach speed nothing bounces
        private const float DefaultFriction = 0.4f;

        private static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        private static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        private static readonly List<Joint2D> s_Joints = new List<Joint2D>();
        private static Dictionary<long, Pair> s_Prev = new Dictionary<long, Pair>();
        private static Dictionary<long, Pair> s_Cur = new Dictionary<long, Pair>();
        private static readonly Dictionary<(Type, string), bool> s_Receivers = new Dictionary<(Type, string), bool>();
        internal static readonly uint[] s_IgnoreMatrix = new uint[32];
        private static int s_NextId = 1;
        private static bool s_Hooked;

        private sealed class Pair
        {
            public Collider2D A, B;
            public Rigidbody2D BodyA, BodyB;
            public bool Trigger;
        }

        private sealed class Entry
        {
            public Collider2D Col;
            public Rigidbody2D Body;
            public Shape2D Start;
            public Vector2 BodyStart;
            public Shape2D Shape;
            public int Layer;
            public bool Trigger;
        }

        private struct Contact
        {
            public Entry A, B;
        }

        private sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            public static readonly ReferenceComparer<T> Instance = new ReferenceComparer<T>();
            public bool Equals(T x, T y) => ReferenceEquals(x, y);
            public int GetHashCode(T obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }

        // ---------------------------------------------------------------- registry

        private static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            Engine.FixedStepHooks += Step;
        }

        internal static void Add(Collider2D c) { c.m_Id = s_NextId++; s_Colliders.Add(c); Hook(); }
        internal static void Add(Rigidbody2D b) { s_Bodies.Add(b); Hook(); }
        internal static void Add(Joint2D j) { s_Joints.Add(j); Hook(); }
        internal static void Remove(Collider2D c) => RemoveRef(s_Colliders, c);
        internal static void Remove(Rigidbody2D b) => RemoveRef(s_Bodies, b);
        internal static void Remove(Joint2D j) => RemoveRef(s_Joints, j);

        private static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item)) { list.RemoveAt(i); return; }
            }
        }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && o != null;

        internal static bool CollidesWithLayer(int layerA, int layerB) => (s_IgnoreMatrix[layerA & 31] & (1u << (layerB & 31))) == 0;

        // Colliders that take part now: enabled, in an active object, and on no body or a simulated one.
        private static bool IsSimulated(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (!Alive(c) || !c.enabled || !c.gameObject.activeInHierarchy || Gone(c.gameObject)) return false;
            body = c.attachedRigidbody;
            if (Alive(body) && !body.simulated) return false;
            if (!Alive(body)) body = null;
            return true;
        }

        // Objects whose Destroy was asked before this physics step (by a host tap or a network callback, which here run
        // before the step, in Unity in the Update before the frame's end) are gone for Unity's next physics step: left out.
        private static readonly HashSet<GameObject> s_Gone = new HashSet<GameObject>();

        private static void CollectGone()
        {
            s_Gone.Clear();
            foreach (var obj in Engine.DestroyedThisFrame())
                if (obj is GameObject go) s_Gone.Add(go);
        }

        private static bool Gone(GameObject go)
        {
            if (s_Gone.Count == 0) return false;
            for (var t = go.transform; t != null; t = t.parent)
                if (s_Gone.Contains(t.gameObject)) return true;
            return false;
        }

        // ---------------------------------------------------------------- queries

        internal static IEnumerable<(Collider2D collider, Shape2D shape)> QueryColliders(int layerMask)
        {
            foreach (var c in s_Colliders.ToArray())
            {
                if (!IsSimulated(c, out _)) continue;
                if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) continue;
                yield return (c, c.GetWorldShape());
            }
        }

        // ---------------------------------------------------------------- step

        // Bodies joined by active joints move as one: a shared velocity (their momentum over their mass)
        // and shared pushes from contacts. A joint to the world or to a kinematic body pins the group.
        private sealed class Cluster
        {
            public readonly List<Rigidbody2D> Members = new List<Rigidbody2D>();
            public readonly List<Joint2D> Joints = new List<Joint2D>();
            public float Mass;
            public float InvMass;
            public bool Pinned;
            public Rigidbody2D Pin;      // kinematic member it moves with (null: held still)
            public Vector2 V;
            public Vector2 Delta;        // push from contacts during this substep
        }

        private static void Step(float dt)
        {
            if (dt <= 0f) return;
            CollectGone();

            // Bodies and colliders taking part in this frame.
            var bodies = new List<Rigidbody2D>();
            foreach (var b in s_Bodies.ToArray())
            {
                b.m_InStep = false;
                b.m_Cluster = null;
                if (!Alive(b) || !b.simulated || !b.gameObject.activeInHierarchy || Gone(b.gameObject)) continue;
                b.m_InStep = true;
                bodies.Add(b);
            }

            var entries = new List<Entry>();
            foreach (var c in s_Colliders.ToArray())
            {
                if (!IsSimulated(c, out var body)) continue;
                if (body != null && !body.m_InStep) continue;
                entries.Add(new Entry { Col = c, Body = body, Layer = c.gameObject.layer, Trigger = c.isTrigger });
            }

            var joints = new List<Joint2D>();
            foreach (var j in s_Joints.ToArray())
            {
                if (!Alive(j)) continue;
                j.m_ImpulseSum = Vector2.zero;
                if (JointActive(j, out _, out _)) joints.Add(j);
            }

            int substeps = 1;
            foreach (var e in entries)
            {
                if (e.Body == null || !e.Body.IsDynamic) continue;
                var s = e.Col.GetWorldShape();
                float size = Mathf.Max(Mathf.Min(s.Half.x, s.Half.y), 0.05f);
                int n = Mathf.CeilToInt(e.Body.velocity.magnitude * dt / size);
                if (n > substeps) substeps = n;
            }
            if (substeps > MaxSubsteps) substeps = MaxSubsteps;
            float h = dt / substeps;

            for (int step = 0; step < substeps; step++)
            {
                Substep(h, dt, bodies, entries, joints);
            }

            foreach (var b in bodies)
            {
                b.m_Force = Vector2.zero;
                b.m_Cluster = null;
            }

            EndOfFrameMessages();
        }

        private static List<Cluster> BuildClusters(List<Rigidbody2D> bodies, List<Joint2D> joints)
        {
            var valid = new List<Rigidbody2D>();
            var index = new Dictionary<Rigidbody2D, int>(ReferenceComparer<Rigidbody2D>.Instance);
            foreach (var b in bodies)
            {
                b.m_Cluster = null;
                if (!BodyValid(b)) continue;
                index[b] = valid.Count;
                valid.Add(b);
            }

            var parent = new int[valid.Count];
            var toWorld = new bool[valid.Count];
            for (int i = 0; i < parent.Length; i++) parent[i] = i;
            int Find(int i) { while (parent[i] != i) { parent[i] = parent[parent[i]]; i = parent[i]; } return i; }

            var active = new List<(Joint2D joint, Rigidbody2D own)>();
            foreach (var j in joints)
            {
                if (!JointActive(j, out var own, out var other) || !index.TryGetValue(own, out var a)) continue;
                active.Add((j, own));
                if (other == null) { toWorld[a] = true; continue; }
                if (!index.TryGetValue(other, out var k)) continue;
                parent[Find(a)] = Find(k);
            }

            var byRoot = new Dictionary<int, Cluster>();
            var clusters = new List<Cluster>();
            for (int i = 0; i < valid.Count; i++)
            {
                int root = Find(i);
                if (!byRoot.TryGetValue(root, out var c))
                {
                    c = new Cluster();
                    byRoot[root] = c;
                    clusters.Add(c);
                }
                var b = valid[i];
                c.Members.Add(b);
                b.m_Cluster = c;
                if (toWorld[i]) c.Pinned = true;
                if (b.IsDynamic) c.Mass += b.mass;
                else
                {
                    c.Pinned = true;
                    if (c.Pin == null && b.bodyType == RigidbodyType2D.Kinematic) c.Pin = b;
                }
            }
            foreach (var (joint, own) in active) ((Cluster)own.m_Cluster).Joints.Add(joint);
            foreach (var c in clusters) c.InvMass = c.Pinned || c.Mass <= 0f ? 0f : 1f / c.Mass;
            return clusters;
        }

        // The shared velocity: a pinned group moves with its pin; a free one keeps its momentum.
        private static void UpdateClusterVelocity(Cluster c)
        {
            if (c.Pinned)
            {
                c.V = c.Pin != null && BodyValid(c.Pin) ? c.Pin.velocity : Vector2.zero;
                return;
            }
            Vector2 p = Vector2.zero;
            float m = 0f;
            foreach (var b in c.Members)
            {
                if (!BodyValid(b) || !b.IsDynamic) continue;
                p += b.velocity * b.mass;
                m += b.mass;
            }
            c.V = m > 0f ? p / m : Vector2.zero;
        }

        private static void Substep(float h, float dt, List<Rigidbody2D> bodies, List<Entry> entries, List<Joint2D> joints)
        {
            // Positions as the game left them (it may have moved things since the last substep).
            foreach (var b in bodies)
            {
                if (!BodyValid(b)) continue;
                b.m_Pos = (Vector2)b.transform.position;
                b.m_Moved = false;
                b.m_ContactImpulse = Vector2.zero;
                b.m_SupportImpulse = Vector2.zero;
                b.m_SupportCount = 0;
            }

            foreach (var e in entries)
            {
                if (!EntryValid(e)) continue;
                e.Start = e.Col.GetWorldShape();
                e.BodyStart = e.Body != null ? e.Body.m_Pos : Vector2.zero;
            }

            var clusters = BuildClusters(bodies, joints);

            // Integrate: each body its own gravity, forces and drag; then each group moves as one.
            var gravity = Physics2D.gravity;
            foreach (var b in bodies)
            {
                if (!BodyValid(b) || !b.IsDynamic) continue;
                var v = b.velocity + (gravity * b.gravityScale + b.m_Force / b.mass) * h;
                v *= 1f / (1f + b.drag * h);
                b.velocity = v;
                b.angularVelocity *= 1f / (1f + b.angularDrag * h);
            }
            foreach (var c in clusters)
            {
                UpdateClusterVelocity(c);
                foreach (var b in c.Members)
                {
                    if (b.IsDynamic) b.velocity = c.V;
                    var move = b.bodyType == RigidbodyType2D.Kinematic ? b.velocity * h : (b.IsDynamic ? c.V * h : Vector2.zero);
                    if (move == Vector2.zero) continue;
                    b.m_Pos += move;
                    b.m_Moved = true;
                }
            }

            // Find touching pairs.
            var live = new List<Entry>(entries.Count);
            foreach (var e in entries)
            {
                if (!EntryValid(e)) continue;
                e.Shape = CurrentShape(e);
                live.Add(e);
            }
            live.Sort((x, y) => x.Shape.MinX.CompareTo(y.Shape.MinX));

            var contacts = new List<Contact>();
            var enters = new List<(Entry a, Entry b, bool trigger)>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                float maxX = a.Shape.MaxX + Skin;
                for (int k = i + 1; k < live.Count; k++)
                {
                    var b = live[k];
                    if (b.Shape.MinX > maxX) break;
                    if (a.Body == null && b.Body == null) continue;
                    if (a.Body != null && ReferenceEquals(a.Body, b.Body)) continue;
                    if (Mathf.Abs(a.Shape.Center.y - b.Shape.Center.y) > a.Shape.Half.y + b.Shape.Half.y + Skin) continue;
                    if (!CollidesWithLayer(a.Layer, b.Layer)) continue;

                    bool trigger = a.Trigger || b.Trigger;
                    if (!trigger)
                    {
                        bool aDyn = a.Body != null && a.Body.IsDynamic;
                        bool bDyn = b.Body != null && b.Body.IsDynamic;
                        if (!aDyn && !bDyn) continue;
                        if (a.Body != null && b.Body != null && ReferenceEquals(a.Body.m_Cluster, b.Body.m_Cluster)) continue;
                    }

                    Shape2D.Collide(a.Shape, b.Shape, out var normal, out var pen);
                    if (trigger ? pen <= 0f : pen <= -Skin) continue;

                    long key = PairKey(a.Col.m_Id, b.Col.m_Id);
                    if (!s_Cur.ContainsKey(key))
                    {
                        s_Cur[key] = new Pair { A = a.Col, B = b.Col, BodyA = a.Body, BodyB = b.Body, Trigger = trigger };
                        if (!s_Prev.ContainsKey(key)) enters.Add((a, b, trigger));
                    }
                    if (trigger) continue;
                    contacts.Add(new Contact { A = a, B = b });
                    if (normal.y > 0.7f && b.Body != null) b.Body.m_SupportCount++;
                    if (normal.y < -0.7f && a.Body != null) a.Body.m_SupportCount++;
                }
            }

            if (enters.Count > 0)
            {
                foreach (var en in enters)
                {
                    if (en.trigger) SendTrigger("OnTriggerEnter2D", en.a.Col, en.a.Body, en.b.Col, en.b.Body);
                    else SendCollision("OnCollisionEnter2D", en.a.Col, en.a.Body, en.b.Col, en.b.Body);
                }
                // The handlers may have changed velocities, or taken bodies out of the simulation.
                foreach (var c in clusters) UpdateClusterVelocity(c);
            }

            for (int it = 0; it < Iterations; it++)
            {
                foreach (var c in contacts) SolveContact(c);
            }

            // Apply the groups' pushes and velocities to their bodies; load and break joints.
            foreach (var c in clusters)
            {
                foreach (var b in c.Members)
                {
                    if (!BodyValid(b)) continue;
                    if (b.IsDynamic) b.velocity = c.V;
                    if (c.Delta == Vector2.zero || (!b.IsDynamic && c.Pinned)) continue;
                    b.m_Pos += c.Delta;
                    b.m_Moved = true;
                }
                if (c.Joints.Count > 0) LoadJoints(c, h, dt);
            }

            // Write positions back to the transforms.
            foreach (var b in bodies)
            {
                if (!BodyValid(b) || !b.m_Moved) continue;
                var t = b.transform;
                var p = t.position;
                t.position = new Vector3(b.m_Pos.x, b.m_Pos.y, p.z);
                if (b.IsDynamic && b.angularVelocity != 0f)
                {
                    t.rotation = Quaternion.Euler(0f, 0f, t.eulerAngles.z + b.angularVelocity * h);
                }
            }
        }

        // What each joint passes on: the push a body got from contacts, less its share of what moves the
        // whole group. Pushes that hold the group up are shared among the contacts holding it, and its own
        // weight is taken off them, so a group at rest loads no joint.
        private static void LoadJoints(Cluster c, float h, float dt)
        {
            float g = Physics2D.gravity.magnitude;
            float allowance = 0f;
            Vector2 support = Vector2.zero;
            int supports = 0;
            foreach (var b in c.Members)
            {
                support += b.m_SupportImpulse;
                supports += b.m_SupportCount;
                if (BodyValid(b) && b.IsDynamic) allowance += b.mass * g * Mathf.Abs(b.gravityScale) * h;
            }
            float sm = support.magnitude;
            float k = sm > allowance ? (sm - allowance) / sm : 0f;

            Vector2 total = Vector2.zero;
            foreach (var b in c.Members)
            {
                var held = supports > 0 ? support * ((float)b.m_SupportCount / supports) : b.m_SupportImpulse;
                b.m_ContactImpulse = b.m_ContactImpulse - b.m_SupportImpulse + held * k;
                total += b.m_ContactImpulse;
            }

            Vector2 Load(Rigidbody2D b)
            {
                if (b == null || !ReferenceEquals(b.m_Cluster, c)) return Vector2.zero;
                if (c.Pinned || c.Mass <= 0f || !b.IsDynamic) return b.m_ContactImpulse;
                return b.m_ContactImpulse - total * (b.mass / c.Mass);
            }

            foreach (var j in c.Joints)
            {
                if (!Alive(j) || j.m_Broken || !JointActive(j, out var own, out var other)) continue;
                var la = Load(own);
                var lb = Load(other);
                j.m_ImpulseSum += la.sqrMagnitude >= lb.sqrMagnitude ? la : -lb;
                if (j.m_ImpulseSum.magnitude / dt > j.breakForce) Break(j);
            }
        }

        private static bool BodyValid(Rigidbody2D b) => Alive(b) && b.simulated && b.m_InStep;

        private static bool EntryValid(Entry e)
        {
            if (!Alive(e.Col) || !e.Col.enabled) return false;
            return e.Body == null || BodyValid(e.Body);
        }

        private static Cluster ClusterOf(Rigidbody2D b) => b != null && BodyValid(b) ? b.m_Cluster as Cluster : null;

        private static Shape2D CurrentShape(Entry e)
        {
            if (e.Body == null) return e.Start;
            var c = e.Body.m_Cluster as Cluster;
            var delta = e.Body.m_Pos - e.BodyStart;
            if (c != null && !(c.Pinned && !e.Body.IsDynamic)) delta += c.Delta;
            return e.Start.Moved(delta);
        }

        private static long PairKey(int a, int b) => a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;

        private static bool JointActive(Joint2D j, out Rigidbody2D own, out Rigidbody2D other)
        {
            own = null;
            other = null;
            if (!Alive(j) || j.m_Broken || !j.enabled || !j.gameObject.activeInHierarchy) return false;
            own = j.GetComponent<Rigidbody2D>();
            if (!Alive(own) || !own.m_InStep || !own.simulated) return false;
            if (ReferenceEquals(j.connectedBody, null)) return true;   // anchored to the world
            other = j.connectedBody;
            return Alive(other) && other.m_InStep && other.simulated;
        }

        private static void SolveContact(Contact c)
        {
            var a = c.A;
            var b = c.B;
            if (!EntryValid(a) || !EntryValid(b)) return;
            var ca = ClusterOf(a.Body);
            var cb = ClusterOf(b.Body);
            float wA = ca != null ? ca.InvMass : 0f, wB = cb != null ? cb.InvMass : 0f;
            float w = wA + wB;
            if (w <= 0f) return;

            Shape2D.Collide(CurrentShape(a), CurrentShape(b), out var n, out var pen);
            if (pen <= 0f) return;

            var vA = ca != null ? ca.V : Vector2.zero;
            var vB = cb != null ? cb.V : Vector2.zero;
            var rel = vB - vA;
            float vn = Vector2.Dot(rel, n);
            if (vn < 0f)
            {
                float e = -vn > BounceThreshold ? Mathf.Max(Bounciness(a), Bounciness(b)) : 0f;
                float jn = -(1f + e) * vn / w;
                var impulse = n * jn;

                var tangent = rel - n * vn;
                float tl = tangent.magnitude;
                if (tl > 1e-5f)
                {
                    float friction = Mathf.Sqrt(Friction(a) * Friction(b));
                    float jt = Mathf.Min(tl / w, friction * jn);
                    impulse -= tangent / tl * jt;   // against the sliding of b over a
                }

                if (wA > 0f)
                {
                    ca.V -= impulse * wA;
                    a.Body.m_ContactImpulse -= impulse;
                    if (-n.y > 0.7f) a.Body.m_SupportImpulse -= impulse;
                }
                if (wB > 0f)
                {
                    cb.V += impulse * wB;
                    b.Body.m_ContactImpulse += impulse;
                    if (n.y > 0.7f) b.Body.m_SupportImpulse += impulse;
                }
            }

            if (wA > 0f) ca.Delta -= n * (pen * wA / w);
            if (wB > 0f) cb.Delta += n * (pen * wB / w);
        }

        private static float Bounciness(Entry e) => e.Col.sharedMaterial != null ? e.Col.sharedMaterial.bounciness : 0f;
        private static float Friction(Entry e) => e.Col.sharedMaterial != null ? e.Col.sharedMaterial.friction : DefaultFriction;

        private static void Break(Joint2D j)
        {
            j.m_Broken = true;
            SendTo(j.gameObject, "OnJointBreak2D", j);
            Object.Destroy(j);
        }

        // ---------------------------------------------------------------- messages

        private static void EndOfFrameMessages()
        {
            foreach (var kv in s_Cur)
            {
                if (!s_Prev.ContainsKey(kv.Key)) continue;
                var p = kv.Value;
                if (!Alive(p.A) || !Alive(p.B)) continue;
                if (p.Trigger)
                {
                    SendTrigger("OnTriggerStay2D", p.A, p.BodyA, p.B, p.BodyB);
                }
                else SendCollision("OnCollisionStay2D", p.A, p.BodyA, p.B, p.BodyB);
            }

            foreach (var kv in s_Prev)
            {
                if (s_Cur.ContainsKey(kv.Key)) continue;
                var p = kv.Value;
                if (p.Trigger) SendTrigger("OnTriggerExit2D", p.A, p.BodyA, p.B, p.BodyB);
                else SendCollision("OnCollisionExit2D", p.A, p.BodyA, p.B, p.BodyB);
            }

            var old = s_Prev;
            s_Prev = s_Cur;
            old.Clear();
            s_Cur = old;
        }

        private static void SendTrigger(string message, Collider2D a, Rigidbody2D bodyA, Collider2D b, Rigidbody2D bodyB)
        {
            if (Alive(b)) SendToSide(a, bodyA, message, b);
            if (Alive(a)) SendToSide(b, bodyB, message, a);
        }

        private static void SendCollision(string message, Collider2D a, Rigidbody2D bodyA, Collider2D b, Rigidbody2D bodyB)
        {
            var vA = Alive(bodyA) ? bodyA.velocity : Vector2.zero;
            var vB = Alive(bodyB) ? bodyB.velocity : Vector2.zero;
            SendToSide(a, bodyA, message, MakeCollision(b, bodyB, vB - vA));
            SendToSide(b, bodyB, message, MakeCollision(a, bodyA, vA - vB));
        }

        private static Collision2D MakeCollision(Collider2D other, Rigidbody2D otherBody, Vector2 relativeVelocity)
        {
            return new Collision2D
            {
                collider = other,
                rigidbody = Alive(otherBody) ? otherBody : null,
                relativeVelocity = relativeVelocity,
            };
        }

        // Unity sends a collider's messages to its own GameObject and to the GameObject of its body.
        private static void SendToSide(Collider2D self, Rigidbody2D body, string message, object argument)
        {
            if (!Alive(self)) return;
            var go = self.gameObject;
            SendTo(go, message, argument);
            if (Alive(body) && !ReferenceEquals(body.gameObject, go)) SendTo(body.gameObject, message, argument);
        }

        internal static void SendTo(GameObject go, string message, object argument)
        {
            if (!Alive(go) || !HasReceiver(go, message)) return;
            try
            {
                go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : e);
            }
        }

        private static bool HasReceiver(GameObject go, string message)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (!Alive(mb)) continue;
                var type = mb.GetType();
                if (!s_Receivers.TryGetValue((type, message), out var has))
                {
                    has = false;
                    for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (m.Name == message) { has = true; break; }
                        }
                        if (has) break;
                    }
                    s_Receivers[(type, message)] = has;
                }
                if (has) return true;
            }
            return false;
        }
    }
}
