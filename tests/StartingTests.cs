/*
 * Checks how the example starts: the host and client buttons of the main menu, a batchmode run
 * without a window, the manual start buttons of the main scene, and a second player joining a
 * host. Each test starts through GameTest, drives the game with Play scripts, then asserts on the
 * network manager, the player manager, the active scene and the text that show prints to Output.
 */
using System.Linq;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class StartingTests : GameTest
{
    [Fact]
    public void J1_HostFromTheMainMenu()
    {
        Start();
        Play("click BtnStartHost");
        // The menu's single UIDocument is read right after the click and before any wait; only
        // after wait 0.1 is the active scene MainScene.
        var wait = Engine.All<UIDocument>().Single().rootVisualElement.Q<VisualElement>("btnWait");
        Assert.True(wait.visible);
        Play("wait 0.1");
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Play("wait 0.5\nshow");
        var transport = Network.GetComponent<UnityTransport>();
        // The port is cast to int so both tuples have the same element types and compare as one
        // value.
        Assert.Equal(("127.0.0.1", 7777, false), (transport.ConnectionData.Address, (int)transport.ConnectionData.Port, transport.UseEncryption));
        Assert.True(Network.IsHost);
        Assert.Single(PlayerManager.Instance.GetPlayers());
        Assert.Equal(GameObject.Find("PlayerSpawn").transform.position, Self.transform.position);
        // Exact equality: without the third-person view the camera sits on the player's follow
        // point.
        Assert.Equal(Self.CameraFollowPoint.position, UnityEngine.Camera.main.transform.position);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("Red", Self.BodyMesh.material.name);
        Assert.Contains("ui pb_health 100 visible", Output);
        Assert.Contains("ui pb_stamina 100 visible", Output);
    }

    [Fact]
    public void J2_ClientFromTheMainMenuStaysUnconnected()
    {
        Start();
        Play("click BtnStartClient\nwait 1\nshow");
        Assert.True(Network.IsClient);
        // Only a client started and no server runs in this test, so it never connects and no
        // Player exists.
        Assert.False(Network.IsConnectedClient);
        Assert.Empty(Engine.All<Player>());
        Assert.DoesNotContain("gui Start", Output);
        // The client reads no server-only list: its player update, once started, runs through.
        Assert.Contains("PlayerManager::OnClientStarted\nPlayerManager: Updating active players. player-count: 0", Output);
    }

    [Fact]
    public void J3_HeadlessServerOpensTheLobby()
    {
        // -batchmode starts a server with no client, so the lobby opens without any player.
        Start("-batchmode");
        Play("wait 4");
        Assert.True(Network.IsServer && !Network.IsClient);
        Assert.Empty(Engine.All<Player>());
        Assert.Equal(LevelState.Lobby, LevelManager.Instance.State.Value);
        Assert.Equal(1, LevelManager.Instance.CurrentLevel.Value);
    }

    [Fact]
    public void J4_ManualStartButtons()
    {
        Start("MainScene");
        Play("show");
        // show lists six GUI labels before anything starts; once the server runs the list is
        // empty.
        Assert.Equal(6, GUILayout.Labels.Count);
        Play("gui Start Server (Localhost)\nwait 0.1\nshow");
        Assert.True(Network.IsServer);
        Assert.Equal("127.0.0.1", Network.GetComponent<UnityTransport>().ConnectionData.Address);
        Assert.Empty(GUILayout.Labels);
    }

    [Fact]
    public void J5_SecondPlayerJoins()
    {
        Host();
        Play("join\nwait 0.1");
        var other = Engine.All<Player>().Single(p => p != Self);
        Assert.Equal(2, PlayerManager.Instance.GetPlayers().Count);
        Assert.False(other.IsOwner);
        // The other player is not owned here, so every component that would move it is disabled on
        // this side.
        Assert.False(other.Character.enabled || other.Character.Motor.enabled || other.GetComponent<ItemCarryController>().enabled);
        // The joining player gets Blue, unlike the host's Red.
        Assert.Equal("Blue", other.BodyMesh.material.name);
    }
}
