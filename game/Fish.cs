/*
 * On the server, gives each fish a random push and spin one frame after it spawns on the network.
 * Awake caches the Rigidbody, so it is ready when OnNetworkSpawn starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Serialization;

public class Fish : NetworkBehaviour
{
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            StartCoroutine(PushDelayed());
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator PushDelayed()
    {
        // Forces are applied one frame after spawning: an impulse between -20 and 20 on each axis
        // and a torque impulse between -3 and 3.
        yield return new WaitForNextFrameUnit();
        rb.AddForce(new Vector3(Random.Range(-20f, 20f),
                Random.Range(-20f, 20f),
                Random.Range(-20f, 20f))
            , ForceMode.Impulse);

        rb.AddTorque(new Vector3(Random.Range(-3f, 3f),
                Random.Range(-3f, 3f),
                Random.Range(-3f, 3f))
            , ForceMode.Impulse);
    }
}
