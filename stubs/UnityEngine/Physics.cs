// Stand-in for the Unity engine's physics (UnityEngine), the plainest that the games need: collider
// shapes as world boxes and spheres, trigger and collision messages from their overlap each fixed
// step, Rigidbody velocity with bodies pushed out of colliders that have none, raycasts, and
// OnMouseEnter/OnMouseExit from a ray under the mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moves rigid bodies each fixed step and pushes them out of colliders that have no Rigidbody.
    /// It then pairs overlapping colliders and compares those pairs with the previous step's to
    /// send Enter, Stay and Exit messages. Raycasts and mouse hover test the same world boxes.
    /// Shapes are tested as axis-aligned world boxes, or by radius for round ones, where Unity
    /// tests the exact shapes.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.one);

        internal Bounds WorldBounds() => WorldBounds(transform, LocalBounds());

        /// <summary>The world radius of a round collider (a sphere, a capsule no longer than wide); negative for one tested as its box.</summary>
        internal virtual float WorldRadius() => -1f;

        internal float Scaled(float r) => r * Math.Max(Math.Abs(transform.lossyScale.x), Math.Max(Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z)));

        /// <summary>The axis-aligned box around a local box moved into the world by the transform.</summary>
        internal static Bounds WorldBounds(Transform transform, Bounds local)
        {
            Vector3 min = local.min, max = local.max, position = transform.position, scale = transform.lossyScale;
            Quaternion rotation = transform.rotation;
            var result = new Bounds(position + rotation * Vector3.Scale(scale, min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                result.Encapsulate(position + rotation * Vector3.Scale(scale, corner));
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds() => new Bounds(center, Vector3.one * radius * 2f);
        internal override float WorldRadius() => Scaled(radius);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * radius * 2f;
            size[direction] = Math.Max(height, radius * 2f);
            return new Bounds(center, size);
        }

        internal override float WorldRadius() => height <= radius * 2f ? Scaled(radius) : -1f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Only the mesh's bounding box is tested, not its triangles as in Unity.
        /// </summary>
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Bounds LocalBounds() => new Bounds(offset, Vector3.one);

        internal Bounds WorldBounds() => Collider.WorldBounds(transform, LocalBounds());
        internal virtual float WorldRadius() => -1f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Bounds LocalBounds() => new Bounds(offset, new Vector3(size.x, size.y, 0));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Bounds LocalBounds() => new Bounds(offset, new Vector3(radius * 2f, radius * 2f, 0));
        internal override float WorldRadius() => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collider other;
        internal ContactPoint[] contactPoints;
        public Transform transform => other.transform;
        public ContactPoint[] contacts => contactPoints;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.UseGlobal ? queriesHitTriggers : queryTriggerInteraction == QueryTriggerInteraction.Collide;
            foreach (Collider c in PhysicsWorld.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers)) continue;
                // A ray that starts inside a box hits it at distance 0, whereas Unity does not
                // detect colliders that contain the ray's origin.
                if (PhysicsWorld.RayBox(origin, dir, c.WorldBounds(), out float distance) && distance <= best)
                {
                    best = distance;
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = origin + dir * distance };
                    found = true;
                }
            }
            return found;
        }
    }

    internal static class PhysicsWorld
    {
        private static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();
        private static GameObject hovered;

        internal static void Reset()
        {
            touching.Clear();
            hovered = null;
        }

        internal static IEnumerable<Collider> Colliders() => Runtime.Live<Collider>().Where(c => c.enabled);

        private static IEnumerable<Collider2D> Colliders2D() => Runtime.Live<Collider2D>();

        internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds b, out float distance)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }

        /// <summary>One fixed step: bodies move by their velocity, then contacts are compared with the last step.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in Runtime.Live<Rigidbody>().ToList())
            {
                if (body.isKinematic) continue;
                if (body.useGravity) body.velocity += Physics.gravity * dt;
                body.transform.position += body.velocity * dt;
                foreach (Collider own in body.GetComponentsInChildren<Collider>().Where(c => c.enabled && !c.isTrigger && c.attachedRigidbody == body))
                {
                    // Bodies are pushed out only from solid colliders that have no Rigidbody, so
                    // two bodies pass through each other here, unlike Unity.
                    foreach (Collider still in Colliders().Where(c => !c.isTrigger && c.attachedRigidbody == null)) Separate(body, own.WorldBounds(), still.WorldBounds());
                }
            }
            foreach (Rigidbody2D body in Runtime.Live<Rigidbody2D>().ToList())
            {
                // Rigidbody2D gets no gravity here, while Unity's Rigidbody2D falls under gravity
                // by default.
                if (!body.isKinematic) body.transform.position += (Vector3)(body.velocity * dt);
            }

            var now = new HashSet<(Component, Component)>();
            var colliders = Colliders().ToList();
            var boxes = colliders.Select(c => c.WorldBounds()).ToList();
            var radii = colliders.Select(c => c.WorldRadius()).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !Overlap(boxes[i], radii[i], boxes[j], radii[j])) continue;
                    // Only pairs of solid colliders that both lack a Rigidbody are skipped. A
                    // trigger without any Rigidbody, or a kinematic body against a static
                    // collider, still gets messages here, while Unity needs a Rigidbody for
                    // trigger messages and a non-kinematic one for collision messages.
                    if (!a.isTrigger && !b.isTrigger && a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    now.Add((a, b));
                }
            }
            var colliders2D = Colliders2D().ToList();
            var boxes2D = colliders2D.Select(c => c.WorldBounds()).ToList();
            var radii2D = colliders2D.Select(c => c.WorldRadius()).ToList();
            for (int i = 0; i < colliders2D.Count; i++)
            {
                for (int j = i + 1; j < colliders2D.Count; j++)
                {
                    if (colliders2D[i].gameObject == colliders2D[j].gameObject) continue;
                    if (Overlap(Flat(boxes2D[i]), radii2D[i], Flat(boxes2D[j]), radii2D[j])) now.Add((colliders2D[i], colliders2D[j]));
                }
            }

            foreach (var pair in now)
            {
                bool entered = !touching.Contains(pair);
                Send(pair.Item1, pair.Item2, entered ? "Enter" : "Stay");
                Send(pair.Item2, pair.Item1, entered ? "Enter" : "Stay");
            }
            foreach (var pair in touching)
            {
                if (now.Contains(pair) || !pair.Item1 || !pair.Item2) continue;
                Send(pair.Item1, pair.Item2, "Exit");
                Send(pair.Item2, pair.Item1, "Exit");
            }
            touching = now;
        }

        /// <summary>Round shapes touch by their centres' distance, a round one and a box by the box's point closest to its centre, boxes by their overlap.</summary>
        private static bool Overlap(Bounds p, float pr, Bounds q, float qr)
        {
            if (pr < 0) return qr < 0 ? p.Intersects(q) : Overlap(q, qr, p, pr);
            Vector3 c = p.center, closest = qr >= 0 ? q.center
                : new Vector3(Mathf.Clamp(c.x, q.min.x, q.max.x), Mathf.Clamp(c.y, q.min.y, q.max.y), Mathf.Clamp(c.z, q.min.z, q.max.z));
            return (closest - c).magnitude <= pr + Math.Max(qr, 0f);
        }

        /// <summary>A 2D shape without depth: the plane's overlap ignores z.</summary>
        private static Bounds Flat(Bounds b)
        {
            b.center.z = b.extents.z = 0;
            return b;
        }

        /// <summary>Pushes a body out of a collider without a body along the axis of least overlap and stops it on that axis.</summary>
        private static void Separate(Rigidbody body, Bounds a, Bounds b)
        {
            int axis = -1;
            float depth = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (overlap <= 0) return;
                if (overlap < depth) { depth = overlap; axis = i; }
            }
            float sign = a.center[axis] < b.center[axis] ? -1f : 1f;
            Vector3 position = body.transform.position, velocity = body.velocity;
            position[axis] += sign * depth;
            if (velocity[axis] * sign < 0) velocity[axis] = 0;
            body.transform.position = position;
            body.velocity = velocity;
        }

        private static void Send(Component self, Component other, string phase)
        {
            if (!self || !other) return;
            string message;
            object argument = other;
            if (self is Collider2D selfCollider2D)
            {
                // Solid 2D contacts send nothing here, and 2D pairs need no Rigidbody2D, whereas
                // Unity sends OnCollision…2D messages and requires a body.
                if (!selfCollider2D.isTrigger && !((Collider2D)other).isTrigger) return;
                message = "OnTrigger" + phase + "2D";
            }
            else if (((Collider)self).isTrigger || ((Collider)other).isTrigger)
            {
                message = "OnTrigger" + phase;
            }
            else
            {
                message = "OnCollision" + phase;
                // The contact point is the other collider's box centre, not the touching point
                // that Unity reports.
                Vector3 point = ((Collider)other).WorldBounds().center;
                argument = new Collision { other = (Collider)other, contactPoints = new[] { new ContactPoint { point = point, normal = (self.transform.position - point).normalized } } };
            }
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self is Collider c ? c.attachedRigidbody : null;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject target in targets) Runtime.SendMessageToObject(target, message, argument);
        }

        /// <summary>OnMouseEnter and OnMouseExit for the collider under the mouse, seen from the main camera.</summary>
        internal static void MouseStep()
        {
            Camera camera = Camera.main ?? Runtime.Live<Camera>().FirstOrDefault();
            GameObject now = null;
            if (camera != null)
            {
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray.origin, ray.direction, out RaycastHit hit, camera.farClipPlane, Physics.DefaultRaycastLayers))
                {
                    now = hit.collider.gameObject;
                }
            }
            if (now == hovered) return;
            GameObject before = hovered;
            hovered = now;
            if (before) Runtime.SendMessageToObject(before, "OnMouseExit");
            if (now) Runtime.SendMessageToObject(now, "OnMouseEnter");
        }
    }
}
