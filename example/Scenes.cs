// The engine's part: the project's layers and the two scenes, built in code as plain boxes, wired as
// the scene files would wire the scripts.
using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UIElements;

/// <summary>
/// Builds the game's layers and scenes in code: Register names the layers and hands each scene
/// builder to Engine, and each builder creates its objects and wires their components and fields
/// directly.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // A layer's number is its index here, so Item is 6, Player 8 and Enemy 9; the null leaves
        // slot 3 without a name.
        string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", "Item", "ItemCarrying", "Player", "Enemy" };
        layers.CopyTo(LayerMask.Names, 0);
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("MainScene", MainScene);
    }

    /// <summary>
    /// Creates an object on the named layer; the position is local, so under a parent it is
    /// relative to that parent, and with no parent it is a world position.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null, string layer = "Default")
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    static GameObject Camera()
    {
        // Each scene gets its own camera tagged MainCamera, which is what makes it Camera.main for
        // Program's show command.
        var camera = Make("Main Camera", new Vector3(6, 44, 8));
        camera.tag = "MainCamera";
        camera.AddComponent<UnityEngine.Camera>();
        camera.AddComponent<CameraController>();
        return camera;
    }

    static void MainMenu()
    {
        Camera();
        var menu = Make("MainMenu", Vector3.zero);
        menu.AddComponent<UIDocument>().uxmlPath = "UI/MainMenu.uxml";
        menu.AddComponent<MainMenuController>();
    }

    static void MainScene()
    {
        Camera();
        // Item prefabs are built first because the enemies, the level config and the terminal
        // commands all look them up by kind.
        var items = ItemPrefabs();
        var network = Make("NetworkManager", Vector3.zero);
        // The player prefab goes on the network config so the network manager can instantiate one
        // player object for each connecting client.
        network.AddComponent<NetworkManager>().NetworkConfig.PlayerPrefab = PlayerPrefab();
        network.AddComponent<UnityTransport>();
        network.AddComponent<NetworkAutostart>();
        Make("PlayerManager", Vector3.zero).AddComponent<PlayerManager>().gameObject.AddComponent<NetworkObject>();

        // The elevator: its floor's top is 2 below its origin, so at y 2 it is level with the map.
        var elevator = Make("Elevator", new Vector3(6, 42, 14));
        elevator.AddComponent<NetworkObject>();
        elevator.AddComponent<Rigidbody>().isKinematic = true;
        // The floor box is 0.5 thick with its center at -2.25, so its top is -2.25 + 0.25 = -2;
        // from the elevator's start at y 42, that puts the floor top at y 40.
        Box(elevator, new Vector3(12, 0.5f, 12), new Vector3(0, -2.25f, 0));
        // Children of the elevator use local positions, so the spawn's y of -2 sits it on the
        // floor top.
        var spawn = Make("PlayerSpawn", new Vector3(0, -2, -3), elevator.transform);
        spawn.AddComponent<MeshRenderer>();
        spawn.AddComponent<Light>();
        spawn.AddComponent<PlayerSpawn>();
        var itemSpawn = Make("ItemSpawnPoint", new Vector3(0, -1.5f, 0), elevator.transform);
        var itemReset = Make("ItemReset", new Vector3(-2, -1.5f, 0), elevator.transform);
        var bell = Make("Bell", new Vector3(2.5f, -1.6f, -3), elevator.transform);
        Box(bell, new Vector3(1, 0.8f, 1), trigger: true);
        bell.AddComponent<Animator>();
        var bellComponent = bell.AddComponent<Bell>();
        // The bell gets four AudioSources of its own, and all four are listed in bellSounds.
        bellComponent.bellSounds.AddRange(Enumerable.Range(0, 4).Select(_ => bell.AddComponent<AudioSource>()));
        var bellText = Make("BellText", new Vector3(0, 1.2f, 0), bell.transform);
        bellText.AddComponent<TextMeshPro>();
        bellText.AddComponent<BellUI>();
        MakeButton("AudioButton", new Vector3(-2.5f, -0.4f, -3), elevator.transform).AddComponent<AudioSource>().gameObject.AddComponent<AudioButton>();
        MakeButton("ResetButton", new Vector3(0, -0.4f, -5.5f), elevator.transform).AddComponent<GameReset>();

        // The map below: ground, the gate, the enemies and their waypoints.
        Box(Make("Ground", new Vector3(6, -0.5f, 14)), new Vector3(300, 1, 300));
        var gate = Make("Gate", new Vector3(6, 5, 60));
        Box(gate, new Vector3(20, 10, 1));
        var waypoints = Make("EnemyWaypoints", Vector3.zero).AddComponent<EnemyWaypoints>();
        foreach (var p in new[] { (40, 40), (-30, 40), (40, -30), (-30, -30), (6, 50), (6, -25), (55, 14), (-45, 14) })
        {
            Make("Waypoint", new Vector3(p.Item1, 0, p.Item2), waypoints.transform).AddComponent<WaypointDebug>();
        }
        // Index i ties together enemy i+1, its difficulty and level i: for example, Enemy1 takes
        // Cheese and gives out the GratedCheese prefab, and level 0 starts with a Cheese item and
        // targets GratedCheese.
        var levels = new[] { (ItemKind.Cheese, ItemKind.GratedCheese), (ItemKind.Potato, ItemKind.PeeledPotato), (ItemKind.Can, ItemKind.OpenCan), (ItemKind.Pizza, ItemKind.CutPizza) };
        var enemyPositions = new[] { new Vector3(30, 0, 30), new Vector3(-20, 0, 30), new Vector3(30, 0, -10), new Vector3(-20, 0, -10) };
        var enemies = new List<Transform>();
        // The bound of 4 matches the lengths of levels and enemyPositions; a longer loop would
        // index past them.
        for (int i = 0; i < 4; i++)
        {
            var enemy = Make("Enemy" + (i + 1), enemyPositions[i], null, "Enemy");
            enemy.AddComponent<NetworkObject>();
            enemy.AddComponent<NavMeshAgent>();
            var e = enemy.AddComponent<Enemy>();
            e.ItemToProcess = levels[i].Item1;
            e.OutputItem = items[levels[i].Item2];
            var ai = enemy.AddComponent<EnemyAI>();
            ai.Difficulty = i + 1;
            ai.Waypoints = waypoints;
            // The enemy carries two triggers: a sphere of radius 1.5 lifted 1 above its feet, and
            // a separate Hitbox child with its own box and EnemyHitbox component.
            var sphere = enemy.AddComponent<SphereCollider>();
            sphere.center = new Vector3(0, 1, 0);
            sphere.radius = 1.5f;
            sphere.isTrigger = true;
            Make("AnimationRoot", Vector3.zero, enemy.transform, "Enemy");
            var hitbox = Make("Hitbox", Vector3.zero, enemy.transform, "Enemy");
            hitbox.AddComponent<EnemyHitbox>();
            Box(hitbox, new Vector3(1.2f, 2, 1.2f), new Vector3(0, 1, 0), true);
            enemies.Add(enemy.transform);
        }

        var levelManager = Make("LevelManager", Vector3.zero);
        levelManager.AddComponent<NetworkObject>();
        var manager = levelManager.AddComponent<LevelManager>();
        manager.Elevator = elevator;
        manager.Bell = bellComponent;
        manager.ItemSpawnPoint = itemSpawn.transform;
        manager.Gate = gate.transform;
        manager.Enemies = enemies;
        // Every kind used in levels must have a prefab; a kind skipped in ItemPrefabs would make
        // the dictionary lookup throw KeyNotFoundException.
        manager.ItemConfig.AddRange(levels.Select(l => new LevelItemConfig { StartItemPrefab = items[l.Item1], TargetItemKind = l.Item2 }));

        var deathPlane = Make("DeathPlane", new Vector3(6, -20, 14));
        // The death plane sits 20 below the ground, and at 400 by 400 it is wider than the 300 by
        // 300 ground, so anything falling off the edge meets it.
        Box(deathPlane, new Vector3(400, 1, 400), trigger: true);
        deathPlane.AddComponent<DeathPlane>().ItemReset = itemReset.transform;

        MakePlug();

        var terminal = Make("TerminalCommands", Vector3.zero);
        terminal.AddComponent<NetworkObject>();
        // Each prefab made in ItemPrefabs becomes one kind-to-prefab mapping for the terminal
        // commands.
        terminal.AddComponent<TerminalCommands>().Items.AddRange(items.Select(i => new ItemMapping { kind = i.Key, prefab = i.Value }));

        var overlay = Make("Overlay", Vector3.zero);
        overlay.AddComponent<UIDocument>().uxmlPath = "UI/MainOverlay.uxml";
        overlay.AddComponent<MainOverlayController>();
        Make("HelpLight", Vector3.zero).AddComponent<Light>().gameObject.AddComponent<HelpLight>();
        Make("BuildManager", Vector3.zero).AddComponent<BuildManager>();
        var cube = Make("MultiplayerTestCube", new Vector3(10, 41, 18));
        cube.AddComponent<NetworkObject>();
        cube.AddComponent<MultiplayerTestCube>();
        Box(cube, Vector3.one);
    }

    /// <summary>
    /// Builds a pressable button: a 0.3 cube Clicker child is handed to the Button component, and
    /// the OnClickServer event starts with no listeners rather than null.
    /// </summary>
    static GameObject MakeButton(string name, Vector3 position, Transform parent)
    {
        var button = Make(name, position, parent);
        var clicker = Make("Clicker", Vector3.zero, button.transform);
        Box(clicker, new Vector3(0.3f, 0.3f, 0.3f));
        var component = button.AddComponent<Button>();
        // Button's Clicker field is private, so it is set by reflection; if Button has no such
        // non-public instance field, GetField returns null and the SetValue call throws.
        typeof(Button).GetField("Clicker", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, clicker.transform);
        component.OnClickServer = new UnityEvent();
        return button;
    }

    static Dictionary<ItemKind, GameObject> ItemPrefabs()
    {
        var prefabs = new Dictionary<ItemKind, GameObject>();
        // Enum.GetValues lists the kinds in order of value, and the first is skipped, so that kind
        // gets no prefab and no dictionary entry.
        foreach (var kind in System.Enum.GetValues<ItemKind>().Skip(1))
        {
            // Each prefab is named after its kind, as in "Cheese".
            var item = Make(kind.ToString(), Vector3.zero, null, "Item");
            item.AddComponent<NetworkObject>();
            item.AddComponent<Rigidbody>();
            Box(item, new Vector3(0.5f, 0.5f, 0.5f));
            item.AddComponent<Item>().ItemKind = kind;
            prefabs[kind] = Engine.MakePrefab(item);
        }
        return prefabs;
    }

    static GameObject PlayerPrefab()
    {
        var player = Make("Player", Vector3.zero, null, "Player");
        player.AddComponent<NetworkObject>();
        player.AddComponent<NetworkTransformClient>();
        var capsule = player.AddComponent<CapsuleCollider>();
        // The capsule spans y 0 to 2 (center 1, height 2), matching a transform position at the
        // feet; the follow point at 1.6, the head at 1.7 and the hand at 1.3 and 1 forward are
        // placed on that scale.
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.5f;
        capsule.height = 2;
        var character = player.AddComponent<PlayerCharacterController>();
        // PlayerCharacterController.Awake looks the motor up again with GetComponent and registers
        // itself as its controller; with one motor on the object, both give the same component.
        character.Motor = player.AddComponent<KinematicCharacterMotor>();
        var p = player.AddComponent<Player>();
        p.Character = character;
        p.CameraFollowPoint = Make("CameraFollowPoint", new Vector3(0, 1.6f, 0), player.transform, "Player").transform;
        p.HeadMesh = Make("Head", new Vector3(0, 1.7f, 0), player.transform, "Player").AddComponent<MeshRenderer>();
        p.BodyMesh = Make("Body", new Vector3(0, 1, 0), player.transform, "Player").AddComponent<MeshRenderer>();
        p.BodyMaterials.AddRange(new[] { "Red", "Blue", "Green", "Yellow" }.Select(n => new Material { name = n }));
        var carry = player.AddComponent<ItemCarryController>();
        carry.Hand = Make("Hand", new Vector3(0, 1.3f, 1), player.transform, "Player").transform;
        // The masks are bit sets of layer numbers: Item alone is 1 << 6 = 64, and Default, Player
        // and Enemy give 1 + 256 + 512 = 769.
        carry.ItemLayer = LayerMask.GetMask("Item");
        carry.ValidDropCheckLayer = LayerMask.GetMask("Default", "Player", "Enemy");
        return Engine.MakePrefab(player);
    }

    static void MakePlug()
    {
        // The plug stands at z 70, past the gate at z 60.
        var plug = Make("Plug", new Vector3(6, 1, 70));
        plug.AddComponent<NetworkObject>();
        plug.AddComponent<Rigidbody>().isKinematic = true;
        Box(plug, new Vector3(0.5f, 0.5f, 0.5f));
        var p = plug.AddComponent<Plug>();
        p.Radio = Make("Radio", new Vector3(0, 0, 2), plug.transform);
        p.radioAudio = p.Radio.AddComponent<AudioSource>();
        p.radioAudio.Play();
        p.Cable = Make("Cable", new Vector3(0, 0, 1), plug.transform);
        p.explosionParticleSystem = Make("Explosion", Vector3.zero, plug.transform).AddComponent<ParticleSystem>();
        p.EndGameText = Make("EndGameText", new Vector3(0, 3, 4), plug.transform);
        p.EndGameText.AddComponent<TextMeshPro>().text = "Thanks for playing!";
        p.EndGameText.AddComponent<FaceCamera>().flip = true;
        p.ThanksForPlayingAudio = Make("ThanksForPlaying", Vector3.zero, plug.transform).AddComponent<AudioSource>();
        // The fish is built at the origin and turned into the prefab the spawner uses.
        var fish = Make("Fish", Vector3.zero);
        fish.AddComponent<NetworkObject>();
        fish.AddComponent<Rigidbody>();
        Box(fish, new Vector3(0.5f, 0.2f, 0.8f));
        fish.AddComponent<Fish>();
        fish.AddComponent<FishRotate>();
        p.FishSpawner = Make("FishSpawner", new Vector3(0, 5, 4), plug.transform).AddComponent<FishSpawner>();
        p.FishSpawner.FishPrefab = Engine.MakePrefab(fish);
    }
}
