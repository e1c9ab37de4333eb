/*
 * Runs the in-game terminal commands on a host: teleport, itemSpawn, tc noclip, thirdperson, kill,
 * heal and restart. It checks both their effect on the world and the messages printed for wrong
 * argument counts, unknown parameters, commands and item names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TerminalTests : GameTest
{
    /// <summary>
    /// Tighter than the PlayerTests tolerance, and the message shows only the actual position.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, actual.ToString());

    [Fact]
    public void J19_Terminal()
    {
        Host();
        Play("term teleport\nterm itemSpawn cheese");
        // Teleport without an argument goes to (6, 47, 14); the spawned cheese appears one unit
        // above.
        Assert.Equal(new Vector3(6, 47, 14), Self.transform.position);
        Assert.Equal(new Vector3(6, 48, 14), Find<Item>("Cheese(Clone)").transform.position);

        // Noclip: 30/s along the camera, 90/s sprinting; off again the motor moves the player (it falls).
        Play("term tc\ndown W\nwait 1\nup W\ndown LeftShift\ndown D\nwait 0.5\nup D\nup LeftShift");
        // Traced from (6, 47, 14): 1 s forward at 30 adds 30 to z, then 0.5 s right at 90 adds 45
        // to x, giving (51, 47, 44).
        Near(new Vector3(51, 47, 44), Self.transform.position);
        Play("term tc\nwait 0.2");
        Assert.True(Self.Character.Motor.enabled && Self.transform.position.y < 47);

        Play("term thirdperson\npress Mouse1");
        Assert.Equal(Self.OrbitCamera.DefaultDistance, Self.OrbitCamera.TargetDistance);

        // Both show snapshots go to the same Output, so each Contains matches one of them.
        Play("term kill\nwait 1\nshow\nterm heal\nwait 1\nshow");
        Assert.Contains("ui pb_health 0 visible", Output);
        Assert.Contains("ui pb_health 100 visible", Output);

        Play("join\nwait 0.1\nterm teleport player");
        var other = Engine.All<Player>().Single(p => p != Self);
        Assert.Equal(other.transform.position, Self.transform.position);

        var old = Self;
        Play("term restart\nwait 0.1");
        // The old Player was destroyed, so Unity's overloaded == makes it equal null, while a host
        // runs again.
        Assert.True(old == null && Network.IsHost);
        Assert.Single(Engine.All<Player>());
        Assert.Equal(GameObject.Find("PlayerSpawn").transform.position, Self.transform.position);
    }

    [Fact]
    public void TerminalAnswersWrongInputAndRunsNothing()
    {
        Host();
        var at = Self.transform.position;
        // Every command but the last is rejected; itemSpawn list only prints the item names.
        Play("term teleport player\nterm teleport nope\nterm teleport a b\nterm tc x\nterm itemSpawn\nterm itemSpawn nope\nterm nope\nterm itemSpawn list");
        // Nothing moved, no item spawned and the character stayed enabled, so the rejected
        // commands ran nothing.
        Assert.Equal(at, Self.transform.position);
        Assert.True(Self.Character.enabled);
        Assert.Empty(Engine.All<Item>());
        Assert.Contains("Could not find any other player to teleport to", Output);
        Assert.Contains("Unknown parameter 'nope'. Expected: none, player", Output);
        Assert.Contains("teleport takes 0 to 1 arguments, not 2", Output);
        Assert.Contains("tc takes 0 to 0 arguments, not 1", Output);
        Assert.Contains("itemSpawn takes 1 to 1 arguments, not 0", Output);
        Assert.Contains("Unknown item 'nope'. See: itemSpawn list", Output);
        Assert.Contains("Command nope could not be found", Output);
        Assert.Contains("None, Cheese, GratedCheese, Potato, PeeledPotato, Can, OpenCan, Pizza, CutPizza, Flashlight", Output);
    }
}
