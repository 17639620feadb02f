// Stand-in for Unity's navigation (UnityEngine.AI): an agent walks straight toward its destination at its speed each frame.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // No baked mesh here: every point counts as on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, mask = 1, hit = true };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour, ITick
    {
        Vector3 m_destination;
        bool m_hasPath;
        public float speed = 3.5f, acceleration = 8f, angularSpeed = 120f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
        public bool autoBraking = true, autoRepath = true, autoTraverseOffMeshLink = true, updatePosition = true, updateRotation = true;
        bool isStopped;
        public int avoidancePriority = 50, walkableMask = -1;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public Vector3 velocity;
        Vector3 m_next;
        public Vector3 nextPosition { get => m_next; set => m_next = value; }
        /// <summary>
        /// Always false here, since no path is computed; in Unity it is true while a requested path
        /// is still being calculated.
        /// </summary>
        public bool pathPending => false;
        public Vector3 destination { get => m_destination; set => SetDestination(value); }
        public float remainingDistance => m_hasPath ? Vector3.Distance(m_next, m_destination) : 0f;
        public bool SetDestination(Vector3 target) { m_destination = target; m_hasPath = true; m_next = transform.position; return true; }
        public void ResetPath() { m_hasPath = false; velocity = Vector3.zero; }
        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;
        /// <summary>
        /// Walks in a straight line at full speed and snaps rotation to face the target, leaving
        /// acceleration, angularSpeed and avoidance unused; Unity follows a mesh path, accelerates
        /// and turns at angularSpeed.
        /// </summary>
        void ITick.Tick()
        {
            if (!enabled) return;
            if (updatePosition) m_next = transform.position;
            if (!m_hasPath || isStopped) { velocity = Vector3.zero; return; }
            Vector3 d = m_destination - m_next;
            float dist = d.magnitude, step = speed * Time.deltaTime;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; return; }
            Vector3 move = d / dist * Mathf.Min(step, dist - stoppingDistance > 0f ? dist - stoppingDistance : dist);
            velocity = Time.deltaTime > 0f ? move / Time.deltaTime : Vector3.zero;
            m_next += move;
            if (updatePosition) transform.position = m_next;
            if (updateRotation && new Vector3(d.x, 0f, d.z).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0f, d.z));
        }
    }
}

namespace UnityEngine.Events { public delegate void UnityAction(); }
namespace UnityEngine.UI { public static class LayoutRebuilder { } }
namespace UnityEngine.EventSystems { public class EventSystem : Behaviour { } }
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
