/*
 * Tracks the local Player and, on the server, the Player of each connected client. Both are
 * rebuilt whenever the network manager reports a connection event, a client start or a server
 * start. The list is cleared and refilled in place, so the reference returned by GetPlayers stays
 * current. GetPlayerIndex gives each client a position by ascending client id.
 */
using Unity.Netcode;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerManager : NetworkBehaviour
{
	public Player? Self;

	public static PlayerManager Instance { get; private set; }

	private List<Player> players = new();

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			// Destroy(this) removes only the duplicate component, not its game object.
			Destroy(this);
		}
		else
		{
			Instance = this;
		}
	}

	void Start()
	{
		NetworkManager.OnConnectionEvent += OnConnection;
		NetworkManager.OnClientStarted += OnClientStarted;
		NetworkManager.OnServerStarted += OnServerStarted;


		// This also runs once here, in case the network was already up before these subscriptions
		// were made.
		UpdatePlayers();
	}

	void OnConnection(NetworkManager networkManager, ConnectionEventData connectionEventData)
	{
		Debug.Log("PlayerManager::OnConnection");
		UpdatePlayers();
	}

	void OnClientStarted()
	{
		Debug.Log("PlayerManager::OnClientStarted");
		UpdatePlayers();
	}

	void OnServerStarted()
	{
		Debug.Log("PlayerManager::OnServerStarted");
		UpdatePlayers();
	}


	void UpdatePlayers()
	{
		var localClient = NetworkManager.Singleton.LocalClient;
		if (localClient != null && localClient.PlayerObject != null)
		{
			// Self keeps its old value while no local player object is spawned.
			Self = localClient.PlayerObject.gameObject.GetComponent<Player>();
		}

		players.Clear();
		// Only the server knows the connected clients; the list serves the enemies, which run there.
		if (NetworkManager.IsServer)
		{
			foreach (var cl in NetworkManager.ConnectedClients.Values)
			{
				players.Add(cl.PlayerObject.gameObject.GetComponent<Player>());
			}
		}

		Debug.Log("PlayerManager: Updating active players. player-count: " + players.Count.ToString());
	}

	public List<Player> GetPlayers()
    {
		return players;
    }

	public int GetPlayerIndex(ulong clientId)
	{
        // Only the server knows the connected clients; a client sorts the players spawned on it.
        var ids = NetworkManager.Singleton.IsServer ? NetworkManager.Singleton.ConnectedClients.Values.Select((c) => c.ClientId).ToList()
            : FindObjectsByType<Player>(FindObjectsSortMode.None).Select((p) => p.OwnerClientId).ToList();
		ids.Sort();
		// Example: ids 5, 0 and 2 sort to 0, 2, 5, so client 5 gets index 2; an id that is not
		// present gives -1.
		return ids.IndexOf(clientId);
	}

    // The network manager outlives a scene reload: a destroyed manager takes its handlers along.
    public override void OnDestroy()
    {
        if (NetworkManager != null)
        {
            NetworkManager.OnConnectionEvent -= OnConnection;
            NetworkManager.OnClientStarted -= OnClientStarted;
            NetworkManager.OnServerStarted -= OnServerStarted;
        }
        base.OnDestroy();
    }

    void Update()
    {
        
    }
}
