using UnityEngine;

public class BellUI : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Needs a camera tagged MainCamera; otherwise Camera.main is null and this throws.
        transform.LookAt(Camera.main.transform);
    }
}
