// Stand-in for the Kinematic Character Controller package: a motor that moves its character each physics step.
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController
    {
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);
        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
    }

    public struct CharacterGroundingReport
    {
        public bool IsStableOnGround;
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController { get; set; }
        public CharacterGroundingReport GroundingStatus;
        Vector3 velocity;
        bool forceUnground;

        public void ForceUnground() => forceUnground = true;

        public void SetPosition(Vector3 position) => transform.position = position;

        // Called by Physics.Step; the transform's position is the feet.
        internal void Step(float dt)
        {
            var rotation = transform.rotation;
            CharacterController.UpdateRotation(ref rotation, dt);
            transform.rotation = rotation;
            CharacterController.UpdateVelocity(ref velocity, dt);

            var (_, c, h) = Physics.Bounds(transform);
            var feet = transform.position;
            // The move is not swept against walls here; only a ground height is looked up, unlike
            // the package's motor, which resolves collisions with capsule casts.
            var p = feet + velocity * dt;
            float ground = Physics.Ground(transform, c + new Vector3(p.x - feet.x, 0f, p.z - feet.z), h, feet.y);
            bool snap = GroundingStatus.IsStableOnGround && !forceUnground && velocity.y <= 0f && p.y - ground < Physics.StepUp;
            GroundingStatus.IsStableOnGround = p.y <= ground || snap;
            if (GroundingStatus.IsStableOnGround)
            {
                p.y = ground;
                velocity.y = 0f;
            }
            forceUnground = false;
            transform.position = p;
        }
    }
}
