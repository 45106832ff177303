// Stand-in for the Unity engine: navigation (UnityEngine.AI), plain: paths run along x, then along z, to the destination;
// the scene marks its areas with boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public int mask;
        public bool hit;
    }

    public struct NavMeshQueryFilter
    {
        public int areaMask { get; set; }
        public int agentTypeID { get; set; }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public class NavMeshData : Object { }

    /// <summary>A box of the scene's mesh in a named area: the object's position and scale (host side, not part of the engine's API).</summary>
    public class NavMeshArea : Component
    {
        public string areaName;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly List<string> areas = new List<string> { "Walkable", "Not Walkable", "Jump" };
        static readonly Dictionary<int, float> costs = new Dictionary<int, float>();

        /// <summary>Stable index per area name: the three built-in areas first, others from 3 up in order of asking.</summary>
        public static int GetAreaFromName(string areaName)
        {
            if (!areas.Contains(areaName)) areas.Add(areaName);
            return areas.IndexOf(areaName);
        }
        public static void SetAreaCost(int areaIndex, float cost) => costs[areaIndex] = cost;

        /// <summary>Every point is on the mesh: the hit is the point itself, in the area of the first marked box
        /// of the mask that holds it seen from above, else in the lowest area of the mask.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            int area = 0;
            while (area < 31 && areaMask != 0 && (areaMask & (1 << area)) == 0) area++;
            foreach (NavMeshArea box in Object.FindObjectsOfType<NavMeshArea>())
            {
                Bounds b = Bounds.Around(box.transform, Vector3.zero, Vector3.one);
                int index = GetAreaFromName(box.areaName);
                if ((areaMask & (1 << index)) == 0 || sourcePosition.x < b.min.x || sourcePosition.x > b.max.x || sourcePosition.z < b.min.z || sourcePosition.z > b.max.z) continue;
                area = index;
                break;
            }
            hit = new NavMeshHit { position = sourcePosition, mask = 1 << area, hit = areaMask != 0 };
            return hit.hit;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter) =>
            SamplePosition(sourcePosition, out hit, maxDistance, filter.areaMask);

        /// <summary>The mesh has no edges here: the point itself is returned.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask) =>
            SamplePosition(sourcePosition, out hit, 0, areaMask);
    }

    /// <summary>Walks its path at its speed, turning to face where it goes.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 target;
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public bool isStopped;
        public int areaMask = NavMesh.AllAreas;
        public bool hasPath { get; private set; }

        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, Next) + Vector3.Distance(Next, target) : 0;
        public NavMeshPath path => new NavMeshPath { corners = !hasPath ? new Vector3[0] : Next == target ? new[] { transform.position, target } : new[] { transform.position, Next, target } };

        /// <summary>Paths run as corridors do: along x (climbing to the destination's floor) to a corner, then along z.</summary>
        Vector3 Next
        {
            get
            {
                Vector3 p = transform.position;
                return Math.Abs(target.x - p.x) > 0.5f && Math.Abs(target.z - p.z) > 0.5f ? new Vector3(target.x, target.y, p.z) : target;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            hasPath = true;
            return true;
        }
        public void Resume() => isStopped = false;
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }

        void Update()
        {
            if (!hasPath || isStopped) return;
            Vector3 to = target - transform.position;
            if (to.magnitude <= Math.Max(stoppingDistance, 1e-4f)) { hasPath = false; return; }
            Vector3 next = Next;
            transform.position = Vector3.MoveTowards(transform.position, next, speed * Time.deltaTime);
            var flat = new Vector3(next.x - transform.position.x, 0, next.z - transform.position.z);
            if (flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
        }
    }
}
