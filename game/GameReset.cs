using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameReset : NetworkBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().OnClickServer.AddListener(OnResetClickServer);
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnResetClickServer()
    {
        Cursor.lockState = CursorLockMode.None;

        // Clients are told to shut down before the server does, since the RPC cannot be sent once
        // this server has shut down.
        DisconnectClientRpc();
        
        NetworkManager.Singleton.Shutdown();
        
        // Reloading the active scene in Single mode discards all current objects and starts the
        // session fresh. The network is shut down, so the scene loads locally.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
    }

    [Rpc(SendTo.ClientsAndHost)]
    void DisconnectClientRpc()
    {
        NetworkManager.Singleton.Shutdown();
    }
}
