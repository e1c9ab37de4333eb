/*
 * Networked pickable item whose physics start under server control and whose carry state is
 * switched by a server RPC. SetIsCarriedRpc hands ownership to the carrying client or back to the
 * server, flips kinematic mode, CanBePickedUp and the collision layer, then after 0.1 seconds
 * repeats the layer change on every client and applies any drop offset. ApplyForce and Move give
 * physical or direct placement.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class Item : NetworkBehaviour
{
    /// <summary>
    /// Checked in Start; leaving it at None only logs an error.
    /// </summary>
    public ItemKind ItemKind;

    Rigidbody rb;
    NetworkObject networkObject;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        networkObject = GetComponent<NetworkObject>();
    }

    private void Start()
    {
        if (ItemKind == ItemKind.None)
        {
            Debug.LogError("ItemKind not configured on Item: " + gameObject.name);
        }
    }

    public override void OnNetworkSpawn()
    {
        rb.isKinematic = !IsServer; //The server should have control over Items at the start
    }

    /// <summary>
    /// Server-written flag, true at spawn; SetIsCarriedRpc sets it to the inverse of carry, so a
    /// carried item reads false everywhere.
    /// </summary>
    public NetworkVariable<bool> CanBePickedUp = new NetworkVariable<bool>(true);

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetKinematic(bool isKinematic)
    {
        rb.isKinematic = isKinematic;
    }

    [Rpc(SendTo.Server)]
    public void SetIsCarriedRpc(bool carry, ulong clientId, Vector3 dropOffset, Vector3 throwForce = default) //Dropoffset, throwforce
    {
        rb.isKinematic = carry;

        if (carry)
        {
            Debug.Log("--SETTING ITEM '" + ItemKind.ToString() + "' OWNER TO: " + clientId);
            networkObject.ChangeOwnership(clientId);
            Debug.Log("New Owner " + networkObject.OwnerClientId + " IsOwner=" + networkObject.IsOwner);
        }
        else
        {
            Debug.Log("--REMOVE OWNEWRSHIP '" + ItemKind.ToString());
            networkObject.RemoveOwnership();
        }
        
        UpdateLayer(carry);

        CanBePickedUp.Value = !carry;


        StartCoroutine(SendClientCarryUpdateDelayed(carry)); //Have to delay it or all the properties will be sent before ownership is passed
        StartCoroutine(OffsetDelayed(dropOffset));

        // The default zero force skips the throw; a nonzero one also makes the body non-kinematic
        // again through ApplyForce.
        if(throwForce != Vector3.zero)
        {
            ApplyForce(throwForce);
        }
    }

    IEnumerator SendClientCarryUpdateDelayed(bool carry)
    {
        yield return new WaitForSeconds(0.1f);

        SetIsCarriedOnClientRpc(carry);
    }

    [Rpc(SendTo.ClientsAndHost)] //Have to do this in a Rpc, or Layer won't update
    private void SetIsCarriedOnClientRpc(bool carry)
    {
        Debug.Log("Carry final update on client");
        UpdateLayer(carry);
    }

    IEnumerator OffsetDelayed(Vector3 dropOffset)
    {
        yield return new WaitForSeconds(0.1f);

        if (dropOffset != Vector3.zero)
        {
            Debug.Log("+++++++++++++ DROP WITH OFFSET ++++++++++++");
            // Example: a dropOffset of (0,0,1) shifts the item one unit along world Z, 0.1 seconds
            // after the request.
            transform.position += dropOffset;
            rb.MovePosition(transform.position); //So all the colsiders infront get checked
        }
    }

    public void UpdateLayer(bool carry)
    {
        int newLayerIndex = LayerMask.NameToLayer(carry ? "ItemCarrying" : "Item");

        gameObject.layer = newLayerIndex;

        // Apply to all children
        foreach (Transform child in gameObject.transform)
        {
            // Only direct children are relabelled; grandchildren keep their old layer.
            child.gameObject.layer = newLayerIndex;
        }
    }
    public void ApplyForce(Vector3 force)
    {
        rb.isKinematic = false;
        rb.AddForce(force, ForceMode.Impulse);
    }

    public void Move(Vector3 pos, Quaternion rot)
    {
        // Placement applies only while kinematic, so a thrown or freely falling item ignores these
        // calls.
        if(!rb.isKinematic)
            return;

        transform.position = pos;
        transform.rotation = rot;
    }


}
