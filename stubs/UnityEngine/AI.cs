// Stand-in for the Unity engine's navigation (UnityEngine.AI, with NavMeshSurface from the navigation
// components package): the walkable area is the ground under the render meshes of the scene when a
// surface is built; agents walk to their destination in a straight line at their speed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        /// <summary>Rectangles on the x/z plane, with the height of their ground.</summary>
        internal static readonly List<(Rect area, float height)> areas = new List<(Rect, float)>();

        internal static void Reset() => areas.Clear();

        internal static bool Contains(Vector3 p) => areas.Any(a => a.area.Contains(new Vector2(p.x, p.z)) || OnEdge(a.area, p));

        private static bool OnEdge(Rect r, Vector3 p) => p.x >= r.xMin && p.x <= r.xMax && p.z >= r.yMin && p.z <= r.yMax;

        /// <summary>
        /// The areaMask argument is ignored and every recorded rectangle is searched, whereas Unity
        /// only samples navmesh areas whose bit is set in the mask.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach ((Rect area, float height) in areas)
            {
                var closest = new Vector3(Mathf.Clamp(sourcePosition.x, area.xMin, area.xMax), height, Mathf.Clamp(sourcePosition.z, area.yMin, area.yMax));
                float distance = Vector3.Distance(closest, sourcePosition);
                if (distance < best && distance <= maxDistance)
                {
                    best = distance;
                    hit = new NavMeshHit { position = closest, distance = distance, hit = true };
                }
            }
            return hit.hit;
        }
    }

    public class NavMeshSurface : Behaviour
    {
        /// <summary>Records the ground under every rendered mesh of the loaded objects, as the default settings collect them.</summary>
        public void BuildNavMesh()
        {
            NavMesh.areas.Clear();
            foreach (GameObject go in Runtime.AllActiveGameObjects())
            {
                MeshFilter mf = go.GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null && go.GetComponent<MeshRenderer>() != null)
                {
                    Bounds bounds = Collider.WorldBounds(go.transform, mf.sharedMesh.bounds);
                    NavMesh.areas.Add((new Rect(bounds.min.x, bounds.min.z, bounds.size.x, bounds.size.z), bounds.max.y));
                }
            }
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool updateRotation = true;
        [NonSerialized] private bool hasPath;
        [NonSerialized] private Vector3 target;
        [NonSerialized] private Vector3 velocityValue;

        public bool isStopped { get; set; }
        /// <summary>
        /// Always false here, because the target is set at once; Unity plans paths asynchronously
        /// and can report a pending path after SetDestination until the plan is ready.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get => velocityValue; set => velocityValue = value; }
        public float remainingDistance => hasPath ? Vector3.Distance(Flat(transform.position), Flat(target)) : 0f;

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out NavMeshHit hit, float.PositiveInfinity, -1)) return false;
            this.target = hit.position;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            bool reachable = NavMesh.Contains(targetPosition);
            path.corners = reachable ? new[] { transform.position, targetPosition } : new Vector3[0];
            return reachable;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            // Always succeeds, with no navmesh needed under the new position, unlike Unity, whose
            // Warp returns false when the position cannot be placed on the navmesh.
            return true;
        }

        public void ResetPath() => hasPath = false;

        /// <summary>Moved by the engine once a frame.</summary>
        internal void Move(float deltaTime)
        {
            if (!hasPath || isStopped)
            {
                velocityValue = Vector3.zero;
                return;
            }
            Vector3 here = transform.position;
            Vector3 to = new Vector3(target.x, here.y, target.z);
            // Moves at full speed from the first frame and, below, turns at once, while Unity's
            // agent speeds up by its acceleration, turns at its angular speed and brakes as it
            // nears the destination.
            Vector3 next = Vector3.MoveTowards(here, to, speed * deltaTime);
            velocityValue = deltaTime > 0 ? (next - here) / deltaTime : Vector3.zero;
            transform.position = next;
            if (updateRotation && velocityValue.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(velocityValue);
        }
    }
}
