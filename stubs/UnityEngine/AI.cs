// Stand-in for the engine's navigation (NavMesh, NavMeshAgent): a triangulation the host sets; agents walk straight to their destination.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static Vector3[] s_Vertices = new Vector3[0];
        static int[] s_Indices = new int[0];

        /// <summary>The host (or a test) gives the scene's walkable triangles, all of area 0.</summary>
        public static void SetTriangulation(Vector3[] vertices, int[] indices)
        {
            s_Vertices = (Vector3[])vertices.Clone();
            s_Indices = (int[])indices.Clone();
        }

        public static NavMeshTriangulation CalculateTriangulation() =>
            new NavMeshTriangulation { vertices = (Vector3[])s_Vertices.Clone(), indices = (int[])s_Indices.Clone() };

        /// <summary>The nearest point on the triangles within maxDistance of sourcePosition.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            float best = float.MaxValue;
            if ((areaMask & 1) == 0) return false;
            for (int i = 0; i + 2 < s_Indices.Length; i += 3)
            {
                var p = ClosestOnTriangle(sourcePosition, s_Vertices[s_Indices[i]], s_Vertices[s_Indices[i + 1]], s_Vertices[s_Indices[i + 2]]);
                float d = Vector3.Distance(p, sourcePosition);
                if (d < best) { best = d; hit = new NavMeshHit { position = p }; }
            }
            if (best <= maxDistance) return true;
            hit = default;
            return false;
        }

        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0 && d2 <= 0) return a;
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0 && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0 && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return a + ab * (vb * denom) + ac * (vc * denom);
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    /// <summary>Plans on its next tick (pathPending until then) a straight path to the destination snapped onto the
    /// mesh, then walks it at speed each frame and faces where it walks.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float acceleration { get; set; } = 8f;
        public int avoidancePriority { get; set; } = 50;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool pathPending { get; private set; }

        bool m_HasPath;
        Vector3 m_Request, m_Dest;

        public bool SetDestination(Vector3 target)
        {
            // Any point samples within float.MaxValue, so this fails only when the mesh has no
            // triangle; the agent's own position is never checked, unlike Unity, which fails with
            // this error when the agent is not on a NavMesh.
            if (!NavMesh.SamplePosition(target, out _, float.MaxValue, NavMesh.AllAreas))
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Request = target;
            pathPending = true;
            return true;
        }

        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Dest) : 0f;

        public NavMeshPath path => new NavMeshPath { corners = m_HasPath ? new[] { transform.position, m_Dest } : new Vector3[0] };

        void Update()
        {
            if (pathPending && NavMesh.SamplePosition(m_Request, out var hit, float.MaxValue, NavMesh.AllAreas))
            {
                m_Dest = hit.position;
                m_HasPath = true;
            }
            pathPending = false;
            if (!m_HasPath || isStopped) return;
            var pos = transform.position;
            var to = m_Dest - pos;
            if (to.sqrMagnitude == 0f) return;
            // Moves at full speed from the first frame and stops exactly on the destination,
            // because acceleration and stoppingDistance are ignored here; Unity's agent speeds up
            // at acceleration and halts within stoppingDistance.
            transform.position = Vector3.MoveTowards(pos, m_Dest, speed * Time.deltaTime);
            // Faces the walking direction at once, where Unity turns the agent toward it
            // gradually.
            if (speed > 0f && (to.x != 0f || to.z != 0f)) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        }
    }
}
