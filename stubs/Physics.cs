// Stand-in for the Unity engine: sphere colliders, rigidbodies, casts, triggers and the nav agent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sphere around its object's position; layer and tag are its object's.</summary>
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;

        public void AddForce(Vector3 force)
        {
            velocity += force / mass * Time.deltaTime;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// The nearest collider on the mask that a sphere swept along the ray meets within range;
        /// colliders that the sphere starts inside are left out.
        /// </summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Engine.Live<Collider>())
            {
                Vector3 toOrigin = ray.origin - c.transform.position;
                float reach = c.radius + radius;
                float b = Vector3.Dot(toOrigin, ray.direction);
                float inside = Vector3.Dot(toOrigin, toOrigin) - reach * reach;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || inside < 0 || b * b - inside < 0)
                {
                    continue;
                }
                float t = -b - (float)Math.Sqrt(b * b - inside);
                if (t >= 0 && t <= maxDistance && t < hitInfo.distance)
                {
                    Vector3 at = ray.origin + ray.direction * t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = at + (c.transform.position - at) * (radius / reach) };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// One physics step: each rigidbody moves by its velocity, and OnTriggerEnter goes to both
        /// sides when its collider starts to overlap a trigger.
        /// </summary>
        internal static void Simulate()
        {
            Collider[] colliders = Engine.Live<Collider>();
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
                body.velocity *= Math.Max(0f, 1f - body.drag * Time.deltaTime);
                Collider own = body.GetComponent<Collider>();
                foreach (Collider other in own == null ? new Collider[0] : colliders)
                {
                    bool overlap = other != own && other.isTrigger && Vector3.Distance(own.transform.position, other.transform.position) < own.radius + other.radius;
                    if (!overlap)
                    {
                        Touching.Remove((own, other));
                    }
                    else if (Touching.Add((own, other)))
                    {
                        Engine.SendAll(body.gameObject, "OnTriggerEnter", other);
                        Engine.SendAll(other.gameObject, "OnTriggerEnter", own);
                    }
                }
            }
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight toward its destination at speed, facing its way, and stops at stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        internal void Tick()
        {
            Vector3 way = destination - transform.position;
            way.y = 0f;
            float distance = way.magnitude;
            if (!hasPath || speed <= 0 || distance <= stoppingDistance || Time.deltaTime <= 0)
            {
                return;
            }
            transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg, 0f);
            transform.position += way * (Mathf.Min(speed * Time.deltaTime, distance - stoppingDistance) / distance);
        }
    }
}
