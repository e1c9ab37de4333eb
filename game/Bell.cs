/*
 * Runs the bell as a server-side state machine that cycles Up, RingingDown, Down, RingingUp and
 * back to Up. Ringing is only accepted in the lobby; timed Invoke calls then play the down
 * animation, show the requested item's name and raise OnBellTransitionComplete(true). While Down,
 * items touching the trigger are checked: the wrong kind is bounced upward, while the requested
 * kind is destroyed and starts the climb back up, which ends by restoring the prompt text and
 * raising the event with false.
 */
using NetcodePlus;
using NetcodePlus.Equipment;
using PrimeTween;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class Bell : NetworkBehaviour
{
    /// <summary>
    /// The declared order matches the cycle the code walks through; only Up accepts a ring and only
    /// Down accepts items or a reset.
    /// </summary>
    public enum BellState
    {
        Up,
        RingingDown,
        Down,
        RingingUp,
    }

    /// <summary>
    /// Changed only by server-side code, so clients' copies are not updated by this class.
    /// </summary>
    public BellState State = BellState.Up;

    public ItemKind RequestedItem = ItemKind.None;
        
    LayerMask itemLayer;
    TextMeshPro itemText;
    private static readonly int AnimBellRing = Animator.StringToHash("BellRing");
    private static readonly int AnimBellGoDown = Animator.StringToHash("BellGoDown");
    private static readonly int AnimBellGoUp = Animator.StringToHash("BellGoUp");

    private Animator animator;
    
    /// <summary>
    /// Invoked on the server with true once the bell is fully down and false once it is fully up
    /// again.
    /// </summary>
    public UnityEvent<bool> OnBellTransitionComplete = new UnityEvent<bool>();

    /// <summary>
    /// Indexed by current level minus one, so the first entry belongs to level 1.
    /// </summary>
    public List<AudioSource> bellSounds = new List<AudioSource>();

    void Start()
    {
        // NameToLayer returns a layer index, which is what gameObject.layer is compared against in
        // OnTriggerEnter.
        itemLayer = LayerMask.NameToLayer("Item");
        itemText = GetComponentInChildren<TextMeshPro>();
        animator = GetComponent<Animator>();
        this.ResetTextRpc();
    }

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            // Only the server subscribes, so RequestedItem is set on the server; clients see it
            // only through the text sent by UpdateTextRpc.
            LevelManager.Instance.OnLobbyStart.AddListener(this.OnLobbyStart);
        }
        
        this.ResetTextRpc();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnLobbyStart()
    {
        RequestedItem = LevelManager.Instance.GetCurrentLevelTargetItem();
        Debug.Log("Bell: Lobby start with requested item: " + RequestedItem);
    }

    [Rpc(SendTo.Everyone)]
    void UpdateTextRpc(string text)
    {
        Debug.Log("Place item");
        itemText.text = text;
    }

    [Rpc(SendTo.ClientsAndHost)]
    void ResetTextRpc()
    {
        itemText.text = "E to ring the bell";
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (!IsServer) return;

        // Items are ignored during transitions and while the bell is up.
        if (State != BellState.Down) return;
        
        if (other.gameObject.layer == itemLayer)
        {
            var item = other.gameObject.GetComponentInParent<Item>();
            if (item.ItemKind != RequestedItem)
            {
                Debug.Log("Reject item: " + item.ItemKind);
                var rb = item.GetComponent<Rigidbody>();
                // Kinematic bodies would ignore the impulse, so only dynamic ones are pushed up by
                // 6 units of impulse.
                if (!rb.isKinematic)
                {
                    rb.AddForce(Vector3.up * 6.0f, ForceMode.Impulse);
                }
                
            }
            else
            {
                Debug.Log("Accept item: " + item.ItemKind);
                Destroy(item.gameObject);
                // State is still Down here, so the reset's guard passes and the bell starts
                // rising.
                BellResetRpc();
            }
            // Runs for both rejected and accepted items, so the requested item name is shown again
            // after every check.
            UpdateTextRpc(RequestedItem.ToString());
        }
    }
    
    public void RingBell()
    {
        RingBellRpc();
    }

    [Rpc(SendTo.Server)]
    public void RingBellRpc()
    {
        Debug.Log("Try Ring Bell on server");
        // Blocks re-ringing while a transition is running or while the bell is down.
        if (State != BellState.Up) return;
        if (LevelManager.Instance.State.Value != LevelState.Lobby) return;

        State = BellState.RingingDown;
        animator.SetTrigger(AnimBellRing);
        // Invoke looks the method up by name string, so renaming AfterBellRing breaks this call.
        // With the 1 second delay that follows, the bell reaches Down 3 seconds after ringing.
        Invoke("AfterBellRing", 2);
        PlayBellSoundRpc();
    }

    void AfterBellRing()
    {
        animator.SetTrigger(AnimBellGoDown);
        Invoke("SendBellEventDown", 1f);
    }

    void SendBellEventDown()
    {
        UpdateTextRpc(RequestedItem.ToString());
        
        OnBellTransitionComplete.Invoke(true);

        // Set last, so items are only accepted once the text and listeners have been updated.
        State = BellState.Down;
    }

    [Rpc(SendTo.Server)]
    public void BellResetRpc()
    {
        if (State != BellState.Down) return;

        State = BellState.RingingUp;

        animator.SetTrigger(AnimBellGoUp);
        // State stays RingingUp for this 1 second, so further items and resets are ignored until
        // SendBellUpEvent runs.
        Invoke("SendBellUpEvent", 1f);
    }

    void SendBellUpEvent()
    {
        ResetTextRpc();
        
        OnBellTransitionComplete.Invoke(false);

        State = BellState.Up;
    }

    [Rpc(SendTo.ClientsAndHost)]
    void PlayBellSoundRpc()
    {
        var level = LevelManager.Instance.CurrentLevel.Value;
        // CurrentLevel 1 maps to bellSounds[0]; a level of 0 gives -1 and is logged instead of
        // played.
        level -= 1;
        if (level < 0)
        {
            Debug.LogError("level was 0?");
            return;
        }
        
        if (level >= bellSounds.Count)
        {
            Debug.LogError("Could not find bell sound for level " + level);
            return;
        }
        
        bellSounds[level].Play();
    }
}
