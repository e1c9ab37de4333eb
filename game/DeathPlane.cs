/*
 * Trigger volume that kills any player who enters it and, on the server only, moves an entering
 * item back to the ItemReset point.
 */
using Unity.Netcode;
using UnityEngine;

public class DeathPlane : NetworkBehaviour
{
    public Transform ItemReset;
    
    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        // This runs on every peer, but Kill acts only on the peer that owns the player.
        if (other.TryGetComponent(out Player player))
        {
            player.Kill();
        }

        if (!IsServer)
        {
            return;
        }
        
        if (other.TryGetComponent(out Item item))
        {
            other.transform.position = ItemReset.position;
            return;
        }

        // A collider on a child of an item resolves to its parent Item, which is then moved as a
        // whole.
        item = other.GetComponentInParent<Item>();
        if (item != null)
        {
            item.transform.position = ItemReset.position;
        }
    }
}
