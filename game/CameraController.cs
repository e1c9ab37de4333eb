/*
 * Each UpdateWithInput call turns yaw and pitch by the look input, changes the orbit distance by
 * the zoom input within 1 to 10, then places the camera behind the follow point, pulled in short
 * of any solid collider behind it. SetFollowTransform must be called first, because
 * UpdateWithInput reads followTransform.
 */
using System.Collections.Generic;
using UnityEngine;

// Orbits the main camera around a follow point; a TargetDistance of 0 is first person.
public class CameraController : MonoBehaviour
{
    public float DefaultDistance = 6f;
    private const float MinDistance = 1f;
    private const float MaxDistance = 10f;
    private const float DistanceMovementSpeed = 5f;
    private const float RotationSpeed = 1f;
    private const float MaxVerticalAngle = 89f;
    private const float ObstructionOffset = 0.2f;

    public List<Collider> IgnoredColliders = new List<Collider>();

    public float TargetDistance;

    public Transform Transform => transform;

    private Transform followTransform;
    private float yaw;
    private float pitch;

    public void SetFollowTransform(Transform t)
    {
        followTransform = t;
        yaw = t.eulerAngles.y;
        pitch = 0f;
    }

    public void UpdateWithInput(float deltaTime, float zoomInput, Vector3 rotationInput)
    {
        yaw += rotationInput.x * RotationSpeed;
        // Pitch moves against the vertical input and is held within 89 degrees each way, so the
        // view never flips over the top.
        pitch = Mathf.Clamp(pitch - rotationInput.y * RotationSpeed, -MaxVerticalAngle, MaxVerticalAngle);
        transform.rotation = Quaternion.Euler(pitch, yaw, 0f);

        // Zooming never reaches first person; only the toggle switches to and from 0
        if (TargetDistance > 0f)
        {
            TargetDistance = Mathf.Clamp(TargetDistance + zoomInput * DistanceMovementSpeed, MinDistance, MaxDistance);
        }

        var origin = followTransform.position;
        var back = -transform.forward;
        float distance = TargetDistance;
        if (distance > 0f)
        {
            foreach (var hit in Physics.RaycastAll(origin, back, distance))
            {
                if (!hit.collider.isTrigger && !IgnoredColliders.Contains(hit.collider))
                {
                    // RaycastAll returns hits in no set order, so the minimum picks the nearest
                    // solid one: with distance 6 and hits at 4 and 3, the camera stops at 2.8, and
                    // a hit closer than 0.2 gives 0.
                    distance = Mathf.Min(distance, Mathf.Max(0f, hit.distance - ObstructionOffset));
                }
            }
        }

        transform.position = origin + back * distance;
    }
}
