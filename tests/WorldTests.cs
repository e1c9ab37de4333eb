/*
 * Checks world objects on a host: the audio button and the reset button beside it, the ending
 * after the plug is pulled, with its fish spawner, and the test cube keys plus F1 back to the
 * menu. Waits in the scripts are timed so each assert falls inside or just after one phase of an
 * animation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void J17_Buttons()
    {
        Host();
        var button = Find<Button>("AudioButton");
        var clicker = button.transform.Find("Clicker");
        var sound = button.GetComponent<AudioSource>();
        int fired = 0;
        // Counts server-side clicks, so the test sees when a click fires relative to the clicker's
        // travel.
        button.OnClickServer.AddListener(() => fired++);
        // The second press comes while the clicker is out and is dropped.
        Play("look -90 0\npress E\nwait 0.3\npress E\nwait 0.2");
        // 0.5 s after the first press the clicker is still out and nothing has fired; click and
        // sound come on its return.
        Assert.True(clicker.localPosition.x > 0);
        Assert.Equal(0, fired);
        Assert.False(sound.isPlaying);
        Play("wait 0.3");
        // At 0.8 s it is back at zero and only one click fired.
        Assert.Equal(0, clicker.localPosition.x, 5);
        Assert.Equal(1, fired);
        Assert.True(sound.isPlaying);
        Play("wait 0.5");
        Assert.Equal(1, fired);

        // Taken before the reset press; after it these old objects compare equal to null under
        // Unity's ==.
        var (network, players, levels) = (Network, PlayerManager.Instance, LevelManager.Instance);
        // Another 90° left faces the reset button, whose press starts a new host.
        Play("look -90 0\npress E\nwait 1");
        Assert.True(network == null && players == null && levels == null);
        Assert.True(Network && PlayerManager.Instance && LevelManager.Instance);
        Assert.True(Network.IsHost);
        Assert.Equal(GameObject.Find("PlayerSpawn").transform.position, Self.transform.position);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void J18_Ending()
    {
        Host();
        var plug = Find<Plug>("Plug");
        var spawner = plug.FishSpawner;
        // Fewer fish, sooner after the first, so that the cap shows within the test.
        spawner.MaxSpawns = 2;
        spawner.DelayBetweenSpawns = 1;
        // Fly over the gate with noclip, land before the plug and unplug it twice.
        Play("term tc\ndown W\nwait 1.86\nup W\nterm tc\nwait 1.7\nlook 0 -10\npress E\nwait 0.1\npress E\nwait 0.2");
        // After the second press the plug's body moves at -5 along z.
        Assert.Equal(-5, plug.GetComponent<Rigidbody>().velocity.z);
        Play("wait 5\nshow");
        Assert.Contains("particles Explosion", Output);
        Assert.True(plug.Cable.activeSelf && plug.radioAudio.isPlaying);
        Play("wait 0.8");
        // By now the radio has shrunk to zero and cable and radio sound are off.
        Assert.Equal(Vector3.zero, plug.Radio.transform.localScale);
        Assert.False(plug.Cable.activeSelf || plug.radioAudio.isPlaying);
        var textY = plug.EndGameText.transform.localPosition.y;
        Play("wait 3.4");
        Assert.True(plug.EndGameText.transform.localPosition.y > textY);
        Assert.False(plug.ThanksForPlayingAudio.isPlaying);
        Play("wait 2\nshow");
        Assert.Contains("sound ThanksForPlaying", Output);
        Play("wait 27.8");
        // No fish yet at this point; 0.2 s later the first one exists.
        Assert.Empty(Engine.All<Fish>());
        Play("wait 0.2");
        var fish = Engine.All<Fish>().Single();
        var turn = fish.transform.rotation;
        Play("wait 1");
        // With DelayBetweenSpawns at 1 the second fish comes within this second, and the first has
        // turned and moved over 3 from the spawner.
        Assert.Equal(2, Engine.All<Fish>().Count());
        Assert.NotEqual(turn, fish.transform.rotation);
        Assert.True(Vector3.Distance(spawner.transform.position, fish.transform.position) > 3);
        Play("wait 2");
        // MaxSpawns 2 caps the count, so no third fish appears.
        Assert.Equal(2, Engine.All<Fish>().Count());
    }

    [Fact]
    public void J20_ReloadAndTestCube()
    {
        Host();
        var cube = Find<MultiplayerTestCube>("MultiplayerTestCube");
        Play("press O\ndown K\nwait 0.5\nup K\ndown M\nwait 0.2\nup M");
        Assert.Equal(1, cube.test.Value);
        Assert.Equal(44, cube.transform.position.y, 3);
        Play("press F1");
        // F1 goes back to the main menu scene.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
