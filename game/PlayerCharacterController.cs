using KinematicCharacterController;
using UnityEngine;

// Drives the player's KinematicCharacterMotor from the inputs Player sets each frame.
public class PlayerCharacterController : MonoBehaviour, ICharacterController
{
    public KinematicCharacterMotor Motor;

    public float MaxStableMoveSpeed = 10f;
    public float MaxAirMoveSpeed = 10f;
    private const float AirAccelerationSpeed = 15f;
    private const float JumpUpSpeed = 10f;
    private readonly Vector3 Gravity = new Vector3(0, -30f, 0);

    // Knock-back, added once to the velocity on the next motor update
    public Vector3 DamageVelocity;

    private Vector3 moveInputVector;
    private Quaternion lookRotation;
    private bool jumpRequested;

    void Awake()
    {
        Motor = GetComponent<KinematicCharacterMotor>();
        Motor.CharacterController = this;
        lookRotation = transform.rotation;
    }

    public void SetInputs(ref PlayerCharacterInputs inputs)
    {
        // Only the camera's yaw matters; the move input is at most length 1
        lookRotation = Quaternion.Euler(0f, inputs.CameraRotation.eulerAngles.y, 0f);
        var moveInput = Vector3.ClampMagnitude(new Vector3(inputs.MoveAxisRight, 0f, inputs.MoveAxisForward), 1f);
        moveInputVector = lookRotation * moveInput;

        if (inputs.JumpDown)
        {
            jumpRequested = true;
        }
    }

    public void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        currentRotation = lookRotation;
    }

    public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        bool grounded = Motor.GroundingStatus.IsStableOnGround;
        if (grounded)
        {
            currentVelocity = moveInputVector * MaxStableMoveSpeed;
        }
        else
        {
            // In the air the horizontal velocity turns toward the input, so a knock-back carries on
            var horizontal = new Vector3(currentVelocity.x, 0f, currentVelocity.z);
            var change = moveInputVector * MaxAirMoveSpeed - horizontal;
            horizontal += Vector3.ClampMagnitude(change, AirAccelerationSpeed * deltaTime);
            currentVelocity = new Vector3(horizontal.x, currentVelocity.y, horizontal.z) + Gravity * deltaTime;
        }

        if (jumpRequested && grounded)
        {
            currentVelocity.y = JumpUpSpeed;
            Motor.ForceUnground();
        }
        jumpRequested = false;

        if (DamageVelocity != Vector3.zero)
        {
            currentVelocity += DamageVelocity;
            DamageVelocity = Vector3.zero;
            Motor.ForceUnground();
        }
    }
}
