using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The spawn marker is hidden at runtime, and both components must exist.
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Light>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
