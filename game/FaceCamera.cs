/*
 * Each frame, points this object's forward axis at the main camera; flip adds a 180 degree yaw so
 * the opposite side faces the camera.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public bool flip = false;
    
    void Start()
    {
    }

    void Update()
    {
        transform.LookAt(Camera.main.transform);

        if (flip)
        {
            transform.Rotate(0f, 180f, 0f);
        }
    }
}
