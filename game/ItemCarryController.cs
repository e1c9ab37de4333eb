/*
 * Lets the local player pick up, carry, drop and throw networked items with E and the left mouse
 * button. Pickup raycasts from the main camera against ItemLayer and then asks the item to become
 * carried through SetIsCarriedRpc. While an item is carried, LateUpdate moves it to the hand each
 * frame and shifts it by the camera's pitch. Drop and throw first pick a free nearby offset with
 * FindDropOffset and send it in the same RPC, together with a velocity for a throw. CarryingItem
 * is the only carry state, and it is cleared as soon as the release RPC is sent.
 */
using Unity.Netcode;
using UnityEngine;

public class ItemCarryController : NetworkBehaviour
{
    private Item CarryingItem = null;
    public float PickupRange = 10f;
    public float ThrowForce = 10f;
    public LayerMask ItemLayer;
    public float HoldOffset = 0.8f;

    public Transform Hand;
    
    /// <summary>
    /// Walls, enemies, players, whatever that the item should NOT spawn inside
    /// </summary>
    public LayerMask ValidDropCheckLayer;

    void Start()
    {
    }

    void Update()
    {
        // E toggles the state: it picks up with empty hands and drops while carrying.
        if (Input.GetKeyDown(KeyCode.E))
        {
            if (CarryingItem == null)
            {
                TryPickup();
            }
            else
            {
                TryDrop();
            }
        }

        // This runs after the E branch, so an item picked up this frame can be thrown by a click
        // in the same frame.
        if (CarryingItem != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                TryThrow();
            }
        }
    }

    void LateUpdate()
    {
        if (CarryingItem != null)
        {
            // Move item up while player is looking down, e.g. while CarryingItem is in the player's hand,
            // we don't want them to move the wallet out of their hand when they look down :shrug:
            // Euler x is 0 to 90 when looking down and 270 to 360 when looking up. Looking down
            // becomes negative, so the item is raised: x=45 gives -0.5 × HoldOffset.
            var camEuler = Camera.main.transform.rotation.eulerAngles;
            var camx = camEuler.x;
            if (camx <= 90)
            {
                camx *= -1;
            }

            // Looking up maps 270..360 onto 90..0. For example, x=300 becomes 60, which gives an
            // offset of +0.67 × HoldOffset along world up. Downward values are already ≤0 from the
            // branch above, so they skip this branch.
            if (camx >= 270)
            {
                camx = Mathf.Abs(camx - 360);
            }

            var percent = camx / 90;
            var heightOffset = percent * HoldOffset;
            CarryingItem.Move(Hand.position + Vector3.up * heightOffset, Camera.main.transform.rotation);
        }
    }

    void TryPickup()
    {
        if (CarryingItem != null)
        {
            return;
        }

        var cam = Camera.main;
        // Only the first collider on ItemLayer within PickupRange is considered.
        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out var hit, PickupRange, ItemLayer))
        {
            Debug.Log("item pickup ray hit");
            
            Item itemSearch;
            // The hit collider can belong to a child of the item, so the parent chain is searched
            // next.
            if (!hit.collider.TryGetComponent(out itemSearch))
            {
                itemSearch = hit.collider.transform.GetComponentInParent<Item>();
                if (itemSearch == null)
                {
                    return;
                }
            }

            // An item whose CanBePickedUp flag is false is left in place, and nothing changes
            // locally.
            if (!itemSearch.CanBePickedUp.Value)
            {
                return;
            }
            
            // The item is stored locally before the RPC is sent, so carrying begins without
            // waiting for the server.
            CarryingItem = itemSearch;

            CarryingItem.UpdateLayer(true);

            CarryingItem.SetIsCarriedRpc(true, NetworkManager.Singleton.LocalClientId, Vector3.zero);

            Debug.Log("pickup!");
        }
    }

    public void TryDrop()
    {
        if (CarryingItem == null)
        {
            return;
        }

        var posOffset = FindDropOffset();

        if (!IsHost)
        {
            CarryingItem.SetKinematic(true);
        }
        CarryingItem.SetIsCarriedRpc(false, NetworkManager.Singleton.LocalClientId, posOffset);
        // This is cleared immediately; the release is not confirmed before the hand is freed.
        CarryingItem = null;
        Debug.Log("drop!");
    }

    private void TryThrow()
    {
        if (CarryingItem == null)
        {
            return;
        }

        var posOffset = FindDropOffset();
        
        var cam = Camera.main.transform;
        var look = cam.forward;
        var right = cam.right;
        // Rotates the look direction by -20 degrees about the camera's right axis, which angles
        // the throw upward relative to the view. The camera's forward vector is unit length, so
        // the speed sent equals ThrowForce.
        var dir = Quaternion.AngleAxis(-20f, right) * look;

        CarryingItem.SetIsCarriedRpc(false, NetworkManager.Singleton.LocalClientId, posOffset, dir*ThrowForce);
        CarryingItem = null;
        Debug.Log("throw!");
    }

    /// <summary>
    /// Tries four offsets in order (none, 2 up, 1 back against the view, then up and back together)
    /// and returns the first one whose 0.3 radius sphere overlaps nothing on ValidDropCheckLayer.
    /// When all four are blocked, it returns zero.
    /// </summary>
    private Vector3 FindDropOffset()
    {
        // One slot is enough, because only the overlap count is compared with zero.
        var cols = new Collider[1];
        var itemPos = CarryingItem.transform.position;
        if (Physics.OverlapSphereNonAlloc(itemPos, 0.3f, cols, ValidDropCheckLayer) == 0)
        {
            Debug.Log("Dropping in original position");
            return Vector3.zero;
        }
        
        var up = Vector3.up * 2f;
        if (Physics.OverlapSphereNonAlloc(itemPos + up, 0.3f, cols, ValidDropCheckLayer) == 0)
        {
            Debug.Log("Dropping slightly up");
            return up;
        }
        
        var back = Camera.main.transform.forward * -1;
        if (Physics.OverlapSphereNonAlloc(itemPos+back, 0.3f, cols, ValidDropCheckLayer) == 0)
        {
            Debug.Log("Dropping slightly back");
            return back;
        }

        var upBack = Vector3.up * 2f + Camera.main.transform.forward * -1;
        if (Physics.OverlapSphereNonAlloc(itemPos + upBack, 0.3f, cols, ValidDropCheckLayer) == 0)
        {
            Debug.Log("Dropping slightly up and back");
            return upBack;
        }

        return Vector3.zero;
    }
    
    (Vector3, Vector3) dbg;
    /// <summary>
    /// Editor gizmos: the pickup ray from the main camera out to PickupRange, the dbg segment, and
    /// a sphere of radius 100 at this object.
    /// </summary>
    private void OnDrawGizmos()
    {
        var cam = Camera.main;
        Gizmos.color = Color.red;
        Gizmos.DrawLine(cam.transform.position, cam.transform.position + cam.transform.forward * PickupRange);

        Gizmos.DrawLine(dbg.Item1, dbg.Item2);
        
        Gizmos.DrawSphere(transform.position, 100f);
    }
}
