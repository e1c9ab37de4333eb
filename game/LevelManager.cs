/*
 * Runs the server-side level loop as a scene singleton: after network spawn the server waits three
 * seconds and starts level 1, and each level sits in Lobby until the Bell finishes a transition. A
 * downward bell lowers the elevator rigidbody to height 2 and enters Map; an upward one lifts it
 * to 42, which starts the next level. Starting a level replaces the tracked spawned item with that
 * level's start item; after the last ItemConfig entry the state returns to GameStart and the gate
 * sinks. Level numbers are 1-based, so ItemConfig and Enemies are read at CurrentLevel minus one.
 */
using PrimeTween;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode.Components;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

public class LevelManager : NetworkBehaviour
{
    public static LevelManager Instance { get; private set; }

    public GameObject Elevator;
    Rigidbody ElevatorRb;

    public Bell Bell;

    public List<LevelItemConfig> ItemConfig = new();

    public Transform ItemSpawnPoint;

    public NetworkVariable<LevelState> State = new(LevelState.GameStart);

    public UnityEvent OnLobbyStart = new();

    /// <summary>
    /// Network references to items created by SpawnItems, so the next level can despawn them.
    /// </summary>
    NetworkList<NetworkObjectReference> trackedSpawnedItems;

    public Transform Gate;

    /// <summary>
    /// Stays 0 until StartNextLevel raises it to 1; only the server writes it.
    /// </summary>
    public NetworkVariable<int> CurrentLevel { get; private set; } = new();

    public List<Transform> Enemies;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            ElevatorRb = Elevator.GetComponent<Rigidbody>();

            trackedSpawnedItems = new NetworkList<NetworkObjectReference>();
        }
        else
        {
            // Destroy(this) removes only this duplicate component, leaving its GameObject in
            // place.
            Destroy(this);
        }
    }

    void Start()
    {

    }

    public override void OnNetworkSpawn() //Auto start the lobby
    {
        if(!IsServer)
            return;

        Bell.OnBellTransitionComplete.AddListener(BellTransitionComplete);

        Invoke(nameof(StartLobby), 3);
    }

    void StartLobby()
    {
        Debug.Log("Start Lobby initial");
        StartNextLevel();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        if (!IsServer)
            return;

        //Just transition elevator height movements
        if (State.Value == LevelState.MapEnterTransition)
        {
            if(ElevatorRb.position.y <= 2)
            {
                ElevatorRb.position = new Vector3(ElevatorRb.position.x, 2, ElevatorRb.position.z);
                State.Value = LevelState.Map;
            }
            else
            {
                // Time.deltaTime inside FixedUpdate is the fixed step, so the elevator moves 2
                // units per second: from 42 down to 2 takes 20 seconds.
                ElevatorRb.MovePosition(ElevatorRb.position + Vector3.down * 2 * Time.deltaTime);
            }  
        }

        if(State.Value == LevelState.MapExitTransition)
        {
            if(ElevatorRb.position.y >= 42)
            {
                ElevatorRb.position = new Vector3(ElevatorRb.position.x, 42, ElevatorRb.position.z);
                StartNextLevel();
            }
            else
            {
                ElevatorRb.MovePosition(ElevatorRb.position + Vector3.up * 2 * Time.deltaTime);
            }
            
        }
    }

    [Rpc(SendTo.Server)]
    public void LeaveLobbyRpc()
    {
        Debug.Log("Exit lobby for level: " + CurrentLevel.Value);
        State.Value = LevelState.MapEnterTransition;
    }

    [Rpc(SendTo.Server)]
    public void EnterLobbyRpc()
    {
        Debug.Log("Enter lobby for level: " + CurrentLevel.Value);
        State.Value = LevelState.MapExitTransition;
    }

    void StartNextLevel()
    {
        int maxLevel = ItemConfig.Count;

        // With three ItemConfig entries, levels 1, 2 and 3 start here; the next call finds 4
        // greater than 3 and ends the game.
        if (CurrentLevel.Value + 1 <= maxLevel) //Max level
        {
            CurrentLevel.Value += 1; //New start level

            Debug.Log("Starting next level: " + CurrentLevel.Value);

            State.Value = LevelState.Lobby;

            SpawnItems();

            OnLobbyStart.Invoke();
        }
        else
        {
            // The last level is done: the exit transition ends here, so the gate sinks once.
            State.Value = LevelState.GameStart;
            // PrimeTween moves the gate's local Y down 25 units over 30 seconds.
            Tween.LocalPositionY(Gate, Gate.localPosition.y - 25, 30);
        }
    }

    public ItemKind GetCurrentLevelTargetItem()
    {
        if(CurrentLevel.Value > ItemConfig.Count)
        {
            return ItemKind.PeeledPotato;
        }

        return ItemConfig[CurrentLevel.Value-1].TargetItemKind; //Cur level index is 1
    }

    void DestroyItems()
    {
        foreach (NetworkObjectReference nRef in trackedSpawnedItems)
        {
            // The implicit conversion gives null when the reference can no longer be resolved,
            // which the check below skips.
            GameObject item = nRef;

            if (item != null)
            {
                item.GetComponent<NetworkObject>().Despawn(true);
                Destroy(item);
            }
        }

        trackedSpawnedItems.Clear();
    }

    void SpawnItems()
    {
        Debug.Log("Spawn item for level: " + CurrentLevel.Value);

        DestroyItems();

        GameObject item = Instantiate(ItemConfig[CurrentLevel.Value-1].StartItemPrefab); //Curr level -1 index
        item.GetComponent<NetworkObject>().Spawn();
        item.transform.position = ItemSpawnPoint.position;

        trackedSpawnedItems.Add(item);

        // Repeats the placement one second after spawning, through the rigidbody as well as the
        // transform.
        StartCoroutine(SetItemPosDelayed(item.transform, ItemSpawnPoint.position));
    }

    IEnumerator SetItemPosDelayed(Transform transform, Vector3 pos)
    {
        yield return new WaitForSeconds(1);

        transform.position = pos;

        if(transform.TryGetComponent<Rigidbody>(out Rigidbody rb))
            rb.MovePosition(pos);
    }

    void BellTransitionComplete(bool goDown)
    {
        if (goDown)
        {
            // A true goDown starts the descent into the map; false starts the climb back, which
            // ends in the next level.
            LeaveLobbyRpc();
        }
        else
        {
            EnterLobbyRpc();
        }
    }

    public Transform GetCurrentEnemyOrNull()
    {
        int index = CurrentLevel.Value - 1; // Enemies list is 0-indexed

        // Level 0, before the first start, and levels beyond the list both give null.
        if (index < 0 || index >= Enemies.Count)
        {
            return null;
        }

        return Enemies[index];
    }
}
