/*
 * Test cube for ownership transfer: pressing O on a client, host included, asks the server to give
 * this object to the local client, and holding K or M moves its local transform up or down at 10
 * units per second.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

public class MultiplayerTestCube : NetworkBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    public override void OnNetworkSpawn()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O) && IsClient) //Request ownership as client
        {
            Debug.Log("Cube on client, requesting ownership");
            RequestOwnershipRpc(NetworkManager.Singleton.LocalClientId);
        }

        if (IsClient && Input.GetKey(KeyCode.K))
        {
            transform.position += Vector3.up * Time.deltaTime * 10f;
        }

        if (IsClient && Input.GetKey(KeyCode.M))
        {
            transform.position -= Vector3.up * Time.deltaTime * 10f;
        }
    }


    [Rpc(SendTo.Server)]
    private void RequestOwnershipRpc(ulong clientId)
    {
        // Counts ownership requests received on the server; the value syncs to clients.
        test.Value = test.Value + 1;
        NetworkObject networkObject = GetComponent<NetworkObject>();

        Debug.Log("On server: changing ownership to client " + clientId);
        networkObject.ChangeOwnership(clientId);

    }

    public NetworkVariable<int> test = new NetworkVariable<int>(0);
}
