// Engine stand-in, not the engine: plain 2D physics with circle colliders only (moves, triggers,
// bounces, ray and circle casts) and straight-line navigation on open ground.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bodies keep a fixed position, while Unity pushes overlapping bodies apart. Only
    /// OnCollisionEnter2D is sent for solid contacts, with no OnCollisionStay2D or
    /// OnCollisionExit2D as in Unity. A collider's offset and scale play no part in contact.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual float Radius => 0f;

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        private static readonly bool[,] ignored = new bool[32, 32];
        private static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        internal static void Reset()
        {
            Array.Clear(ignored);
            contacts.Clear();
        }

        private static List<Collider2D> cached;
        private static int cachedVersion = -1;

        private static List<Collider2D> Colliders()
        {
            if (cachedVersion != Engine.version)
            {
                cached = Engine.objects.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.isActiveAndEnabled).ToList();
                cachedVersion = Engine.version;
            }
            return cached;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects.ToList())
            {
                Rigidbody2D rb = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
                if (rb != null) go.transform.position += (Vector3)(rb.linearVelocity * dt);
            }
            List<Collider2D> colliders = Colliders().ToList();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!Touching(a, b)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    bool trigger = a.isTrigger || b.isTrigger;
                    now[key] = trigger;
                    if (trigger) Notify(a, b, contacts.ContainsKey(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                    else if (!contacts.ContainsKey(key)) Collide(a, b);
                }
            }
            foreach (var old in contacts)
            {
                if (old.Value && !now.ContainsKey(old.Key)) Notify(old.Key.Item1, old.Key.Item2, "OnTriggerExit2D");
            }
            contacts = now;
        }

        private static bool Touching(Collider2D a, Collider2D b)
        {
            if (!a.isActiveAndEnabled || !b.isActiveAndEnabled || ignored[a.gameObject.layer, b.gameObject.layer]) return false;
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if ((ra == null && rb == null) || ra == rb) return false;
            return Vector2.Distance(a.transform.position, b.transform.position) < a.Radius + b.Radius;
        }

        /// <summary>
        /// Unity resolves solid contacts by separating the bodies. This stub only mirrors the
        /// velocity of each dynamic body that is moving toward the other, and leaves both positions
        /// overlapping.
        /// </summary>
        private static void Collide(Collider2D a, Collider2D b)
        {
            Vector2 normal = ((Vector2)(b.transform.position - a.transform.position)).normalized;
            Bounce(a.attachedRigidbody, normal);
            Bounce(b.attachedRigidbody, -normal);
            Deliver(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, collider = b });
            Deliver(b, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, collider = a });
        }

        private static void Bounce(Rigidbody2D rb, Vector2 normal)
        {
            if (rb == null || rb.bodyType != RigidbodyType2D.Dynamic) return;
            float into = rb.linearVelocity.x * normal.x + rb.linearVelocity.y * normal.y;
            if (into > 0f) rb.linearVelocity -= normal * (2f * into);
        }

        private static void Notify(Collider2D a, Collider2D b, string message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        private static void Deliver(Collider2D to, string message, object other)
        {
            GameObject own = to.gameObject, body = to.attachedRigidbody?.gameObject;
            foreach (GameObject go in body == null || body == own ? new[] { own } : new[] { own, body })
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList()) if (c.awoken) Engine.Send(c, message, other);
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
            => CircleCast(origin, 0f, direction, distance, layerMask);

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D c in Colliders())
            {
                if (!c.isActiveAndEnabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector2 m = origin - (Vector2)c.transform.position;
                float r = c.Radius + radius, along = m.x * direction.x + m.y * direction.y, outside = m.sqrMagnitude - r * r;
                float t;
                if (outside <= 0f) t = 0f;
                else
                {
                    float disc = along * along - outside;
                    if (along > 0f || disc < 0f) continue;
                    t = -along - (float)Math.Sqrt(disc);
                }
                if (t <= distance && t < best.distance)
                {
                    best = new RaycastHit2D { collider = c, distance = t, point = origin + direction * t };
                }
            }
            return best.collider != null ? best : default;
        }
    }
}

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the given point. Unity returns false when no NavMesh lies within
            // maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, acceleration = 8f, angularSpeed = 120f, baseOffset, height = 2f, radius = 0.5f, stoppingDistance;
        public int areaMask = -1, avoidancePriority = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType;
        public bool updateRotation = true, updateUpAxis = true, isStopped;
        public Vector3 destination;
        public Vector3 velocity { get; private set; }
        public bool hasPath { get; private set; }

        /// <summary>
        /// hasPath turns true at once here, while in Unity the path is first computed and may still
        /// be pending.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 position)
        {
            transform.position = position;
            ResetPath();
            return true;
        }

        /// <summary>
        /// Moves straight toward the destination at full speed. Acceleration, angularSpeed,
        /// avoidance and obstacles are ignored, while Unity follows a path over the NavMesh.
        /// </summary>
        internal override void Tick()
        {
            if (!enabled || !hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 to = destination - transform.position;
            to.z = 0f;
            float left = to.magnitude, step = Mathf.Min(speed * Time.deltaTime, left);
            if (left <= stoppingDistance)
            {
                ResetPath();
                return;
            }
            velocity = to.normalized * speed;
            transform.position += to.normalized * step;
            if (left - step <= stoppingDistance) ResetPath();
        }
    }
}
