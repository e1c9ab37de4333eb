using UnityEngine;

public class FishRotate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void FixedUpdate()
    {
        // Runs in FixedUpdate, where deltaTime is the fixed step, giving 50 degrees per second.
        transform.Rotate(0f, 50f * Time.deltaTime, 0);
    }
}
