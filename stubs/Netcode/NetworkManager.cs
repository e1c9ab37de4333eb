// Stand-in for Netcode's NetworkManager: one process, a host is server and client at once; a start completes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public NetworkSceneManager SceneManager { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public bool IsConnectedClient => LocalClient != null;
        /// <summary>
        /// LocalClientId is fixed at 0 here, whereas in Netcode only the server or host has id 0
        /// and each connecting client is given its own id.
        /// </summary>
        public ulong LocalClientId => 0;
        public NetworkClient LocalClient { get; private set; }
        public Dictionary<ulong, NetworkClient> ConnectedClients => IsServer ? clients : throw new InvalidOperationException("ConnectedClients should only be accessed on server.");
        public event Action OnServerStarted;
        public event Action OnClientStarted;
        public event Action<NetworkManager, ConnectionEventData> OnConnectionEvent;
        readonly Dictionary<ulong, NetworkClient> clients = new Dictionary<ulong, NetworkClient>();
        bool server, client;
        float startedAt = -1;

        void Awake()
        {
            Singleton = this;
        }

        public bool StartHost() => Begin(true, true);
        public bool StartServer() => Begin(true, false);
        public bool StartClient() => Begin(false, true);

        bool Begin(bool asServer, bool asClient)
        {
            if (IsListening || startedAt >= 0)
            {
                return false;
            }
            server = asServer;
            client = asClient;
            startedAt = Time.time;
            SceneManager = new NetworkSceneManager();
            return true;
        }

        // The start completes here, one frame later, so every Start of the scene has subscribed.
        void Update()
        {
            if (startedAt < 0 || Time.time <= startedAt)
            {
                return;
            }
            startedAt = -1;
            IsServer = server;
            IsClient = client;
            IsListening = true;
            if (server)
            {
                foreach (var o in Engine.All<NetworkObject>().Where(o => !o.IsSpawned).ToList())
                {
                    o.Spawn();
                }
                if (client)
                {
                    LocalClient = Connect();
                }
                OnServerStarted?.Invoke();
            }
            else
            {
                // A client-only start never reaches any server in this stub, whereas Netcode's
                // client would connect through the transport.
                var data = GetComponent<UnityTransport>().ConnectionData;
                Debug.Log("Client: no server at " + data.Address + ":" + data.Port);
            }
            if (client)
            {
                OnClientStarted?.Invoke();
            }
            if (LocalClient != null)
            {
                Connected(0);
            }
        }

        // Host-facing (the example's `join`): on a host, the next client connects with its own player object.
        public bool ConnectClient()
        {
            if (!IsHost)
            {
                return false;
            }
            Connected(Connect().ClientId);
            return true;
        }

        NetworkClient Connect()
        {
            var c = new NetworkClient { ClientId = (ulong)clients.Count };
            clients[c.ClientId] = c;
            c.PlayerObject = Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>();
            c.PlayerObject.SpawnWithOwnership(c.ClientId);
            return c;
        }

        void Connected(ulong id) =>
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { ClientId = id, EventType = ConnectionEvent.ClientConnected });

        public void Shutdown(bool discardMessageQueue = false)
        {
            foreach (var c in clients.Values)
            {
                Destroy(c.PlayerObject.gameObject);
            }
            clients.Clear();
            LocalClient = null;
            SceneManager = null;
            IsServer = IsClient = IsListening = false;
            startedAt = -1;
        }
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public class NetworkSceneManager
    {
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode) => SceneManager.LoadScene(sceneName, loadSceneMode);
    }

    public enum ConnectionEvent { ClientConnected }

    public struct ConnectionEventData
    {
        public ulong ClientId;
        public ConnectionEvent EventType;
    }
}
