// Stand-in for Unity's NavMeshAgent: walks straight to its destination in the horizontal plane, no navmesh.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public Vector3 velocity;
        Vector3 target;
        bool hasTarget;

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                hasTarget = true;
            }
        }

        void Update()
        {
            if (!hasTarget) return;
            var p = transform.position;
            var to = new Vector3(target.x - p.x, 0f, target.z - p.z);
            var move = Vector3.ClampMagnitude(to, speed * Time.deltaTime);
            velocity = move / Time.deltaTime;
            transform.position = p + move;
            if (to.sqrMagnitude > 0f)
            {
                float yaw = MathF.Atan2(to.x, to.z) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, Mathf.MoveTowardsAngle(transform.eulerAngles.y, yaw, angularSpeed * Time.deltaTime), 0f);
            }
        }
    }
}
