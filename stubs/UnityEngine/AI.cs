// Stand-in for the Unity engine's navigation (not the engine itself): an agent walks a straight
// line to its destination, and every point is walkable.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3? target;

        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public Vector3 velocity;
        public bool isStopped;

        public bool pathPending => false;
        public Vector3 destination { get => target ?? transform.position; set => target = value; }
        public float remainingDistance => Vector3.Distance(transform.position, destination);

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public void Stop()
        {
            isStopped = true;
        }

        public void Resume()
        {
            isStopped = false;
        }

        // Called by SceneDriver once a frame.
        internal void Move(float deltaTime)
        {
            Vector3 way = destination - transform.position;
            if (isStopped || speed <= 0f || way == Vector3.zero)
            {
                return;
            }
            transform.position += way.magnitude <= speed * deltaTime ? way : way.normalized * (speed * deltaTime);
            way.y = 0f;
            if (way != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(way);
            }
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>
        /// Always reports a hit at the given point, whatever maxDistance and areaMask are, while
        /// Unity returns false when no NavMesh point lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
