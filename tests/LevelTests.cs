using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class LevelTests : GameTest
{
    static LevelManager Levels => LevelManager.Instance;
    static Bell Bell => Levels.Bell;
    static Transform Cam => UnityEngine.Camera.main.transform;
    static Item ItemOf(ItemKind kind) => Engine.All<Item>().FirstOrDefault(i => i.ItemKind == kind);

    // The mouse move that turns the camera toward `to` from `from` (as a player reading `show` would aim).
    static string Look(Vector3 from, Vector3 to)
    {
        var d = to - from;
        var e = Cam.eulerAngles;
        float yaw = MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
        return FormattableString.Invariant($"look {Mathf.DeltaAngle(e.y, yaw):0.##} {-Mathf.DeltaAngle(e.x, pitch):0.##}");
    }

    // Noclip (`tc`) flight: 30 a second along the camera, so 0.6 a frame.
    static string Fly(Vector3 to) => Look(Self.transform.position, to)
        + FormattableString.Invariant($"\ndown W\nwait {MathF.Round((to - Self.transform.position).magnitude / 0.6f) * 0.02f}\nup W");

    [Fact]
    public void J13_LobbyOpensThreeSecondsAfterTheNetworkStarts()
    {
        Start();
        Play("click BtnStartHost\nwait 0.1");
        while (!Network.IsListening)
        {
            Play("wait 0.02");
        }
        Play("look 90 -30\npress E\nwait 2.9"); // rings only in the lobby
        Assert.Equal((LevelState.GameStart, Bell.BellState.Up), (Levels.State.Value, Bell.State));
        Play("wait 0.14\nshow");
        Assert.Equal((LevelState.Lobby, 1), (Levels.State.Value, Levels.CurrentLevel.Value));
        Assert.True(Vector3.Distance(Levels.ItemSpawnPoint.position, ItemOf(ItemKind.Cheese).transform.position) < 0.3f);
        Assert.Equal(ItemKind.GratedCheese, Bell.RequestedItem);
        Assert.Contains("text BellText: E to ring the bell", Output);
    }

    [Fact]
    public void J14_BellSendsTheElevatorDownAndTakesTheItem()
    {
        Host();
        Play("wait 3\nlook 90 -30\npress E\npress E");
        var triggers = Bell.GetComponent<Animator>().Triggers;
        Assert.Equal((Bell.BellState.RingingDown, 1), (Bell.State, triggers.Count));
        Assert.Equal(new[] { true, false, false, false }, Bell.bellSounds.Select(s => s.isPlaying));
        Play("wait 2.9");
        Assert.Equal((LevelState.Lobby, 2), (Levels.State.Value, triggers.Count));
        Play("wait 0.2\nshow");
        Assert.Equal((Bell.BellState.Down, LevelState.MapEnterTransition), (Bell.State, Levels.State.Value));
        Assert.Contains("text BellText: GratedCheese", Output);
        Play("wait 20");
        Assert.Equal((LevelState.Map, 2f), (Levels.State.Value, Levels.Elevator.transform.position.y));
        // Into the bell's box, where an item spawned above the player falls in.
        Play("look -90 30\ndown D\nwait 0.26\nup D\nterm itemSpawn Potato\nwait 0.3");
        Assert.True(ItemOf(ItemKind.Potato).transform.position.y > 2); // bounced up onto the player
        // The requested item comes with its collider on a child object.
        var cheese = Find<TerminalCommands>("TerminalCommands").Items.First(m => m.kind == ItemKind.GratedCheese).prefab;
        var mesh = new GameObject("Mesh") { layer = cheese.layer };
        mesh.transform.SetParent(cheese.transform, false);
        mesh.AddComponent<BoxCollider>().size = cheese.GetComponent<BoxCollider>().size;
        cheese.GetComponent<BoxCollider>().enabled = false;
        Engine.MakePrefab(mesh);
        Play("term itemSpawn GratedCheese\nwait 0.3");
        Assert.Null(ItemOf(ItemKind.GratedCheese));
        Assert.Equal((Bell.BellState.RingingUp, 3), (Bell.State, triggers.Count));
        Play("wait 1.1");
        Assert.Equal((Bell.BellState.Up, LevelState.MapExitTransition), (Bell.State, Levels.State.Value));
        Play("wait 20.1");
        Assert.Equal((LevelState.Lobby, 2, 42f), (Levels.State.Value, Levels.CurrentLevel.Value, Levels.Elevator.transform.position.y));
        Assert.Equal(40f, Self.transform.position.y, 0.01f);
        Assert.Null(ItemOf(ItemKind.Cheese));
        Assert.Contains(Engine.All<Item>(), i => i.ItemKind == ItemKind.Potato && Vector3.Distance(i.transform.position, Levels.ItemSpawnPoint.position) < 0.3f);
        Assert.Equal(ItemKind.PeeledPotato, Bell.RequestedItem);
    }

    [Fact]
    public void J14_AfterTheLastLevelTheGateSinks()
    {
        Host();
        Levels.CurrentLevel.Value = 3; // as if three levels were played (about 50 s each)
        Play("wait 3");
        Assert.Equal((4, ItemKind.CutPizza), (Levels.CurrentLevel.Value, Bell.RequestedItem));
        Assert.NotNull(ItemOf(ItemKind.Pizza));
        Play("look 90 -30\npress E\nwait 23\nlook -90 30\ndown D\nwait 0.26\nup D\nterm itemSpawn CutPizza\nwait 21.1");
        Assert.Equal((4, 42f), (Levels.CurrentLevel.Value, Levels.Elevator.transform.position.y));
        Assert.True(Levels.Gate.position.y < 5);
        Play("wait 30");
        // Once 25 down over 30 s: the arrival ends the exit transition.
        Assert.Equal((-20f, LevelState.GameStart), (Levels.Gate.position.y, Levels.State.Value));
    }

    [Fact]
    public void J15_PlayALevelTheEnemyConvertsTheCheese()
    {
        Host();
        Play("wait 3\nlook 90 -30\npress E\nlook -90 5\npress E\nwait 23\nterm tc");
        // Fly above Enemy1 (where `show Enemy1` says it is): it comes under the player, out of the hitbox's reach.
        var enemy = Find<Enemy>("Enemy1").transform;
        Play(Fly(enemy.position + Vector3.up * 3));
        Play(Fly(enemy.position + Vector3.up * 3) + "\nwait 0.5");
        var cheese = ItemOf(ItemKind.Cheese).transform.position;
        Play("press E\nwait 1.5");
        var grated = ItemOf(ItemKind.GratedCheese).transform;
        Assert.Null(ItemOf(ItemKind.Cheese));
        Assert.Equal((cheese.x, cheese.z), (grated.position.x, grated.position.z));
        Assert.Contains("Converting item Cheese", Output);
        Play(Look(Cam.position, grated.position) + "\npress E");
        // Drop it from above the bell (the hand is 1 ahead, +z), then land on the rising elevator.
        Play(Fly(Bell.transform.position + new Vector3(0, 2.6f, -1)) + "\npress E\nwait 1");
        Assert.Equal(Bell.BellState.RingingUp, Bell.State);
        Play(Fly(Self.transform.position + Vector3.up * 5) + "\nwait 2\nterm tc\nwait 19");
        Assert.Equal((LevelState.Lobby, 2), (Levels.State.Value, Levels.CurrentLevel.Value));
        Assert.Equal(40f, Self.transform.position.y, 0.01f);
        Assert.Equal(100f, Self.Health);
    }

    [Fact]
    public void J16_EnemyRoamsSleepsAttacksChargesAndFlees()
    {
        Host();
        var enemy = Levels.Enemies[0];
        var agent = enemy.GetComponent<NavMeshAgent>();
        Play("wait 0.2");
        Assert.Equal(new[] { 3, 3.5f, 4, 4.5f }, Levels.Enemies.Select(e => e.GetComponent<NavMeshAgent>().speed));
        Play("wait 1");
        // Asleep: the player in the lobby is more than ActiveRange (50) from each.
        Assert.All(Levels.Enemies, e => Assert.False(e.GetComponent<Enemy>().EnemyActive));
        Play("term tc");
        // The attack's timeout is random (20-180 s, 3x faster out of sight, as right above the enemy):
        // with this seed it outlasts the 10 s check that starts the charge.
        UnityEngine.Random.InitState(2);
        Play(Fly(enemy.position + Vector3.up * 3));
        Play(Fly(enemy.position + Vector3.up * 3) + "\nwait 1");
        // Awake and within 5: it attacks and stands under the player, the wobble reset.
        Assert.True(enemy.GetComponent<Enemy>().EnemyActive);
        Assert.Equal((8f, Self.transform.position.x, Self.transform.position.z), (agent.speed, enemy.position.x, enemy.position.z));
        Assert.Equal(Quaternion.identity, enemy.Find("AnimationRoot").localRotation);
        Play("wait 9.6");
        Assert.Equal(25f, agent.speed);
        Play("wait 5.5");
        var states = Output.Split('\n').Where(l => l.StartsWith("Switching state to")).Skip(8).Select(l => l.Split(' ')[3]);
        Assert.Equal(new[] { "Attack", "Charge", "Flee", "Roam" }, states);
        Assert.Equal(3f, agent.speed);
        Assert.NotEqual(Quaternion.identity, enemy.Find("AnimationRoot").localRotation);
    }

    [Fact]
    public void EnemyConvertsAfterItsCooldownsAndNotWhileCarried()
    {
        Host();
        var enemy = Levels.Enemies[0];
        int Grated() => Engine.All<Item>().Count(i => i.ItemKind == ItemKind.GratedCheese);
        // Setup: a cheese at Enemy1 within its first 2 s (no input gets there that soon).
        Play("term itemSpawn Cheese");
        ItemOf(ItemKind.Cheese).transform.position = enemy.position + Vector3.up;
        Play("wait 0.1\nterm tc");
        Assert.Equal(0, Grated());
        Play(Fly(enemy.position + Vector3.up * 3));
        Play(Fly(enemy.position + Vector3.up * 3) + "\nwait 1\nterm itemSpawn Cheese\nwait 1\nterm itemSpawn Cheese\nwait 1");
        Assert.Equal(1, Grated());
        // The cheese spawned within the 5 s lies unconverted; carried down into the enemy it stays a cheese.
        var cheese = Engine.All<Item>().Last(i => i.ItemKind == ItemKind.Cheese);
        Play(Look(Cam.position, cheese.transform.position) + "\npress E\nwait 4");
        Play(Fly(Self.transform.position + Vector3.down * 2.5f) + "\nwait 1");
        Assert.True(cheese && !cheese.CanBePickedUp.Value && Grated() == 1);
        Play("term itemSpawn Cheese\nwait 0.5");
        Assert.Equal(2, Grated());
    }

    [Fact]
    public void EnemySeesByConeRayAndDifficulty()
    {
        Host();
        var see = typeof(EnemyAI).GetMethod("CheckSeePlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Setup: the enemy put facing +z before the gate, the player ahead of it.
        bool Sees(int difficulty, float x, float z)
        {
            var ai = Levels.Enemies[difficulty - 1];
            ai.position = new Vector3(6, 0, 20);
            ai.rotation = Quaternion.identity;
            Self.transform.position = new Vector3(6 + x, 0, 20 + z);
            return see.Invoke(ai.GetComponent<EnemyAI>(), new object[] { Self }) != null;
        }
        Assert.Equal(new[] { true, false, false, true, true, false },
            new[] { Sees(1, 0, 20), Sees(1, 15, 15), Sees(1, 0, 35), Sees(4, 15, 15), Sees(4, 0, 35), Sees(4, 0, 45) });
    }
}
