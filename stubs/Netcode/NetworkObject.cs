// Stand-in for Netcode's NetworkObject and NetworkBehaviour: spawn state and ownership in this one process.
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        ulong owner;
        bool spawned;

        public ulong OwnerClientId => owner;
        public bool IsSpawned => spawned;

        public bool IsOwner
        {
            get
            {
                var nm = NetworkManager.Singleton;
                return nm != null && (nm.IsServer || nm.IsClient) && owner == nm.LocalClientId;
            }
        }

        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(0);

        // OnNetworkSpawn goes to the NetworkBehaviours whose nearest NetworkObject is this one.
        internal void SpawnWithOwnership(ulong clientId)
        {
            owner = clientId;
            spawned = true;
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>().Where(b => b.NetworkObject == this))
            {
                b.OnNetworkSpawn();
            }
        }

        public void Despawn(bool destroy = true)
        {
            spawned = false;
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Ownership changes here without any check, whereas Netcode lets only the server change
        /// it, and only on a spawned object.
        /// </summary>
        public void ChangeOwnership(ulong newOwnerClientId) => owner = newOwnerClientId;
        public void RemoveOwnership() => owner = 0;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
