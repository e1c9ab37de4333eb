/*
 * Registers developer console commands with the CommandTerminal shell. The static handlers either
 * act on the local client's player object directly or go through the single kept instance to RPCs
 * that run on the server. Restart makes every non-server peer shut its network down, then shuts
 * the server down and reloads the active scene. Item spawning sends a kind and a position for the
 * server to instantiate from Items. Teleport moves the local character to a fixed point or to
 * another player's position.
 */
using CommandTerminal;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class TerminalCommands : NetworkBehaviour
{
    // Make `Instance` a singleton
    private static TerminalCommands Instance = null;

    void Awake()
    {
        // Multiple instances of this component must exist, yes,
        // they will be created on server restart, but we only want
        // one instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy(this) removes just this component, and the commands below are still added
            // afterwards.
            Destroy(this);
        }

        // Add commands to Terminal
        Terminal.Shell.AddCommand("restart", CommandRestartGame);
        Terminal.Shell.AddCommand("teleport", CommandTeleport);
        Terminal.Shell.AddCommand("itemSpawn", CommandItemSpawn);
        Terminal.Shell.AddCommand("heal", CommandHeal);
        Terminal.Shell.AddCommand("kill", CommandKill);
        Terminal.Shell.AddCommand("thirdperson", CommandAllowThirdPerson);
        Terminal.Shell.AddCommand("tc", CommandToggleCollision);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    [CommandTerminal.RegisterCommand(Help = "Restarts the game", MinArgCount = 0, MaxArgCount = 0)]
    static void CommandRestartGame(CommandArg[] args)
    {
        // Static handlers have no instance, so they reach the RPCs through Instance.
        Instance.RestartServerRpc();
    }

    [Rpc(SendTo.Server)]
    void RestartServerRpc()
    {
        // This runs on the server, so only that machine's cursor is released. Clients are told to
        // disconnect before the server shuts down, while it still has connections to send the
        // message on.
        Cursor.lockState = CursorLockMode.None;

        // Disconnect all clients
        DisconnectClientRpc();

        // Restart server *without* loading new scene
        // so server won't respawn player - allowing us to handle that.
        NetworkManager.Singleton.Shutdown(false);

        // Loading same scene after, locally: the network's scene manager is gone with the shutdown
        SceneManager.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
    }

    [Rpc(SendTo.NotServer)]
    void DisconnectClientRpc()
    {
        // This runs on every peer except the server, so a host, being the server, shuts down only
        // through RestartServerRpc.
        NetworkManager.Singleton.Shutdown(false);
    }

    [CommandTerminal.RegisterCommand(Help = "Teleport current player", MinArgCount = 0, MaxArgCount = 1)]
    static void CommandTeleport(CommandArg[] args)
    {
        Vector3 pos = new Vector3(6, 47, 14);
        if (args.Length > 0)
        {
            string arg = args[0].String;
            // Only "player" is accepted as an argument; anything else is logged, and the command
            // stops without moving the player.
            if (arg == "player")
            {
                // Just pick first other player spawned here (only the server knows the connected clients)
                var localId = NetworkManager.Singleton.LocalClient.ClientId;
                // Picks the first Player whose owner is not this client. If there are several,
                // which one comes first is not fixed, because the search is unsorted.
                var otherPlayer = FindObjectsByType<Player>(FindObjectsSortMode.None).FirstOrDefault(
                    (p) => p.OwnerClientId != localId);
                if (otherPlayer == null)
                {
                    Terminal.Log("Could not find any other player to teleport to");
                    return;
                }
                pos = otherPlayer.transform.position;
            }
            else
            {
                Terminal.Log("Unknown parameter '" + arg + "'. Expected: none, player");
                return;
            }
        }
        
        // Both branches arrive here with pos set, either to the fixed point or to the other
        // player's position.
        Player player = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<Player>();
        if (player == null)
        {
            Terminal.Log("Could not find local player");
            return;
        }
        player.Character.Motor.ForceUnground();
        player.Character.Motor.SetPosition(pos);
    }

    public List<ItemMapping> Items = new();

    [CommandTerminal.RegisterCommand(Help = "spawn an item at current player position", MinArgCount = 1, MaxArgCount = 1)]
    static void CommandItemSpawn(CommandArg[] args)
    {
        var item = args[0].String;

        // Log all the possible options
        var option = item.ToLower();
        // The input is compared in lowercase, so "List" or "HELP" print the ItemKind names instead
        // of spawning anything.
        if (option == "list" ||
            option == "help")
        {
            Terminal.Log(string.Join(", ", System.Enum.GetNames(typeof(ItemKind))));
            return;
        }

        ItemKind itemKind = default;
        // Parsing ignores case, so any capitalisation of an ItemKind name is accepted.
        if (!System.Enum.TryParse(item, true, out itemKind))
        {
            Terminal.Log("Unknown item '" + item + "'. See: itemSpawn list");
            return;
        }

        var playerPos = NetworkManager.Singleton.LocalClient.PlayerObject.transform.position;

        // The position is taken on the calling client and raised one unit before being sent to the
        // server.
        Instance.SpawnItemRpc(itemKind, playerPos + Vector3.up);
    }

    [Rpc(SendTo.Server)]
    void SpawnItemRpc(ItemKind itemKind, Vector3 pos)
    {
        // Items is read on the server's instance, so the server's list decides what can spawn. A
        // mapping whose prefab is null is logged on the server's terminal, and nothing spawns.
        var mapping = Items.FirstOrDefault((m) => m.kind == itemKind);
        if (mapping.prefab == null)
        {
            Terminal.Log("No item prefab for '" + itemKind + "'");
            return;
        }

        var item = Instantiate(mapping.prefab);
        item.GetComponent<NetworkObject>().Spawn();
        item.transform.position = pos;
    }

    [CommandTerminal.RegisterCommand(Help = "Heal yourself", MinArgCount = 0, MaxArgCount = 0)]
    static void CommandHeal(CommandArg[] args)
    {
        // Heal, kill, third-person and noclip take no arguments and act only on this client's own
        // player object, without an RPC here.
        var playerObj = NetworkManager.Singleton.LocalClient.PlayerObject;
        var player = playerObj.GetComponent<Player>();
        player.Heal();
    }

    [CommandTerminal.RegisterCommand(Help = "Kill yourself", MinArgCount = 0, MaxArgCount = 0)]
    static void CommandKill(CommandArg[] args)
    {
        var playerObj = NetworkManager.Singleton.LocalClient.PlayerObject;
        var player = playerObj.GetComponent<Player>();
        player.Kill();
    }

    [CommandTerminal.RegisterCommand(Help = "Allow Third Person", MinArgCount = 0, MaxArgCount = 0)]
    static void CommandAllowThirdPerson(CommandArg[] args)
    {
        var playerObj = NetworkManager.Singleton.LocalClient.PlayerObject;
        var player = playerObj.GetComponent<Player>();
        player.AllowThirdPersonSwitch = true;
    }

    [CommandTerminal.RegisterCommand(Help = "toggle noclip (fly around, no collision)", MinArgCount = 0, MaxArgCount = 0)]
    static void CommandToggleCollision(CommandArg[] args)
    {
        var playerObj = NetworkManager.Singleton.LocalClient.PlayerObject;
        var player = playerObj.GetComponent<Player>();
        player.SwitchNoClipMode();
    }

}
