// Stand-in for the Unity engine: a plain physics in the ground plane. Bodies move in x-z with
// their velocity, forces and drag; colliders are circles; touching pairs are pushed apart, bounce
// elastically and get OnCollisionEnter; rays and spheres find colliders by layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Step first integrates each Rigidbody that Engine.Find returns. It then tests each pair of
    /// enabled colliders once, resolving overlaps and bounces, and sends OnCollisionEnter only for
    /// pairs that were not touching in the previous step. ForceMode here has only Force and
    /// Impulse; Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public Vector3 velocity;
        [NonSerialized] private Vector3 _force;
        [NonSerialized] private Vector3 _impulse;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                _impulse += force;
            }
            else
            {
                _force += force;
            }
        }

        internal void Integrate(float dt)
        {
            velocity += _force / mass * dt + _impulse / mass;
            _force = _impulse = Vector3.zero;
            velocity *= Math.Max(0f, 1f - drag * dt);
            velocity.y = 0;
            transform.position += velocity * dt;
        }
    }

    /// <summary>
    /// A circle in the x-z plane: radius times the larger of the object's x and z scale.
    /// </summary>
    public class Collider : Component
    {
        /// <summary>
        /// Every collider here carries a radius; Unity's base Collider has none, and only sphere
        /// and capsule colliders do.
        /// </summary>
        public float radius = 0.5f;
        public bool enabled = true;

        /// <summary>
        /// This looks only on the collider's own object; Unity also finds a Rigidbody on a parent.
        /// </summary>
        public Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        private const float ContactSlop = 0.01f;
        private static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() => Engine.Find<Collider>().Where(c => c.enabled).ToList();

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                _ignored.Add((collider1, collider2));
                _ignored.Add((collider2, collider1));
            }
            else
            {
                _ignored.Remove((collider1, collider2));
                _ignored.Remove((collider2, collider1));
            }
        }

        internal static void Reset()
        {
            _ignored.Clear();
            _touching.Clear();
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Engine.Find<Rigidbody>().ToList())
            {
                body.Integrate(dt);
            }

            var colliders = Colliders();
            var touching = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider a, Collider b, Vector3 normal, Vector3 point)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody;
                    Rigidbody bodyB = b.attachedRigidbody;
                    if (bodyA == null && bodyB == null || _ignored.Contains((a, b)))
                    {
                        continue;
                    }

                    Vector3 delta = Flat(b.transform.position - a.transform.position);
                    float distance = delta.magnitude;
                    float reach = a.WorldRadius + b.WorldRadius;
                    if (distance >= reach + ContactSlop)
                    {
                        continue;
                    }

                    // The normal points from a toward b.
                    Vector3 normal = distance > 1e-5f ? delta / distance : Vector3.forward;
                    Separate(a, bodyA, b, bodyB, normal, reach - distance);
                    Bounce(bodyA, bodyB, normal);
                    touching.Add((a, b));
                    if (!_touching.Contains((a, b)))
                    {
                        entered.Add((a, b, normal, a.transform.position + normal * a.WorldRadius));
                    }
                }
            }

            _touching = touching;
            foreach (var contact in entered)
            {
                SendCollision(contact.a, contact.b, -contact.normal, contact.point);
                SendCollision(contact.b, contact.a, contact.normal, contact.point);
            }
        }

        private static float InverseMass(Rigidbody body) => body == null ? 0f : 1f / body.mass;

        private static void Separate(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB, Vector3 normal, float overlap)
        {
            if (overlap <= 0)
            {
                return;
            }

            float inverseA = InverseMass(bodyA);
            float inverseB = InverseMass(bodyB);
            float total = inverseA + inverseB;
            a.transform.position -= normal * (overlap * inverseA / total);
            b.transform.position += normal * (overlap * inverseB / total);
        }

        /// <summary>
        /// Bodies closing along the normal exchange their normal velocities as in an elastic hit
        /// weighted by mass; against a static collider the moving body is reflected.
        /// </summary>
        private static void Bounce(Rigidbody bodyA, Rigidbody bodyB, Vector3 normal)
        {
            float speedA = bodyA == null ? 0 : Vector3.Dot(bodyA.velocity, normal);
            float speedB = bodyB == null ? 0 : Vector3.Dot(bodyB.velocity, normal);
            if (speedB - speedA >= 0)
            {
                return;
            }

            if (bodyA == null || bodyB == null)
            {
                Rigidbody body = bodyA ?? bodyB;
                body.velocity -= normal * (2f * Vector3.Dot(body.velocity, normal));
                return;
            }

            float massA = bodyA.mass;
            float massB = bodyB.mass;
            float newA = ((massA - massB) * speedA + 2f * massB * speedB) / (massA + massB);
            float newB = ((massB - massA) * speedB + 2f * massA * speedA) / (massA + massB);
            bodyA.velocity += normal * (newA - speedA);
            bodyB.velocity += normal * (newB - speedB);
        }

        private static void SendCollision(Collider self, Collider other, Vector3 normal, Vector3 point)
        {
            var collision = new Collision
            {
                gameObject = other.gameObject,
                rigidbody = other.attachedRigidbody,
                collider = other,
                contacts = new[] { new ContactPoint { normal = normal, point = point } }
            };
            foreach (MonoBehaviour behaviour in self.gameObject.GetComponents<MonoBehaviour>())
            {
                // Disabled behaviours get no message here; Unity sends collision events to
                // disabled MonoBehaviours too.
                if (behaviour._awoken && behaviour.enabled)
                {
                    Engine.Send(behaviour, "OnCollisionEnter", collision);
                }
            }
        }

        /// <summary>
        /// The nearest collider in the mask that the ray enters within maxDistance; heights are
        /// ignored, and a collider that holds the ray's origin is not hit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 direction = Flat(ray.direction).normalized;
            if (direction == Vector3.zero)
            {
                return false;
            }

            float nearest = float.MaxValue;
            foreach (Collider collider in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 fromCentre = Flat(ray.origin - collider.transform.position);
                float radius = collider.WorldRadius;
                float b = Vector3.Dot(fromCentre, direction);
                float c = fromCentre.sqrMagnitude - radius * radius;
                float discriminant = b * b - c;
                if (c <= 0 || discriminant < 0)
                {
                    continue;
                }

                float distance = -b - (float) Math.Sqrt(discriminant);
                if (distance >= 0 && distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.origin + direction * distance };
                }
            }

            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                            Flat(c.transform.position - position).magnitude < radius + c.WorldRadius)
                .ToArray();
    }
}
