using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class PlayerTests : GameTest
{
    static Vector3 At => Self.transform.position;
    static Transform Cam => UnityEngine.Camera.main.transform;
    static Item Item => Engine.All<Item>().Single();
    static float Bar(string name) => Find<UIDocument>("Overlay").rootVisualElement.Q<ProgressBar>(name).value;

    static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.02f, $"expected {expected}, got {actual}");

    static void Carried(bool carried, Item item)
    {
        Assert.Equal(carried, item.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(LayerMask.NameToLayer(carried ? "ItemCarrying" : "Item"), item.gameObject.layer);
        Assert.Equal(!carried, item.CanBePickedUp.Value);
    }

    [Fact]
    public void J6_WalkLookJump()
    {
        Host();
        // The move input of a frame drives the motor from the next physics step on.
        Play("down W\nwait 0.5\nup W\nlook 90 0\ndown W\nwait 0.2\nup W");
        Near(new Vector3(7.8f, 40, 16), At);
        Assert.Equal(90, Cam.eulerAngles.y, 2);
        Play("press Space\nwait 0.3");
        Assert.True(At.y > 41.5f);
        Play("wait 1\nterm thirdperson\npress Mouse1\nwait 0.1");
        Assert.Equal(40, At.y);
        Near(new Vector3(2, 41.6f, 16), Cam.position);
        Play("scroll 0.2\nwait 0.1");
        Near(new Vector3(3, 41.6f, 16), Cam.position);
        Play("press Mouse1\nscroll 0.2\nwait 0.1");
        Near(Self.CameraFollowPoint.position, Cam.position);
    }

    [Fact]
    public void J6_CameraAndJumpRules()
    {
        Host();
        // The reset button's clicker, 2.5 behind the spawn, pulls the camera in to 0.2 before it.
        Play("term thirdperson\npress Mouse1\nscroll -1\nwait 0.1");
        Assert.Equal(10, Cam.GetComponent<CameraController>().TargetDistance);
        Near(new Vector3(6, 41.6f, 8.85f), Cam.position);
        Play("look 0 -200");
        Assert.Equal(89, Cam.eulerAngles.x, 2);
        // A second Space in the air does not jump again: the top stays that of one jump (1.77 in steps of 0.02 s).
        Play("press Space\nwait 0.1\npress Space\nwait 0.1");
        float top = 0;
        for (int i = 0; i < 30; i++)
        {
            Play("wait 0.02");
            top = Mathf.Max(top, At.y);
        }
        Assert.Equal(41.77f, top, 2);
    }

    [Fact]
    public void J7_SprintAndStamina()
    {
        Host();
        Play("down LeftShift\ndown W\nwait 0.5\nup W\nwait 0.5\nshow");
        Near(new Vector3(6, 40, 18.5f), At);
        Assert.Equal(75, Self.Stamina, 2);
        Assert.Contains("ui pb_stamina 76.8 visible", Output);
        Play("wait 3");
        Assert.Equal(0, Self.Stamina);
        Assert.False(Self.IsSprinting);
        Assert.Equal(10, Self.Character.MaxStableMoveSpeed);
        // Exhausted: a new press does not sprint and the regen waits 2 s.
        Play("up LeftShift\nwait 1.5\npress LeftShift");
        Assert.False(Self.IsSprinting);
        Play("wait 0.4");
        Assert.Equal(0, Self.Stamina);
        // Regen of 10/s from the frame after the exhaustion's 2 s.
        Play("wait 1");
        Assert.Equal(9, Self.Stamina, 1);
        Play("wait 10");
        Assert.Equal(100, Self.Stamina);
        Assert.Equal(100, Bar("pb_stamina"), 1);
    }

    [Fact]
    public void J8_UseWithE()
    {
        Host();
        Play("wait 3\nlook 90 -30\npress E\nshow");
        Assert.Equal(Bell.BellState.RingingDown, Find<Bell>("Bell").State);
        Assert.Contains("sound Bell", Output);
        // The clicker, a child of the button, 2.5 to the left.
        Play("look -180 30\npress E\nwait 1");
        Assert.True(Find<AudioSource>("AudioButton").isPlaying);
        // Fly over the gate in noclip to 3 before the plug, land, and look at it.
        Play("look 90 0\nterm tc\nlook 0 -32\ndown W\nwait 2.2\nup W\nterm tc\nwait 1\nlook 0 21\npress E\nwait 0.3");
        var plug = Find<Plug>("Plug");
        Assert.False(plug.GetComponent<Rigidbody>().isKinematic);
        Assert.True(plug.transform.position.z < 70);
    }

    [Fact]
    public void J9_Carry()
    {
        Host();
        Play("wait 4\nlook 0 -24\npress E");
        var item = Item;
        Carried(true, item);
        Assert.Equal(0ul, item.NetworkObject.OwnerClientId);
        var hand = Self.GetComponent<ItemCarryController>().Hand.position;
        // Looking 24° down lowers it by 24/90 of HoldOffset.
        Near(hand + Vector3.down * (24f / 90 * 0.8f), item.transform.position);
        Play("look 0 24\npress E\nwait 1");
        Assert.Contains("Dropping in original position", Output);
        Carried(false, item);
        Near(new Vector3(6, 40.25f, 12), item.transform.position);
        Play("look 0 -50\npress E\nlook 0 50\npress Mouse0");
        Carried(false, item);
        Near(Quaternion.Euler(-20, 0, 0) * Vector3.forward * 10, item.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void J9_CarryRules()
    {
        Host();
        Play("wait 3\njoin\nwait 1");
        var item = Item;
        // Setup: the second player (input reaches only ours) picks it up, as its controller would.
        item.SetIsCarriedRpc(true, 1, Vector3.zero);
        Play("look 0 -24\npress E\nwait 0.2");
        Assert.Equal(1ul, item.NetworkObject.OwnerClientId);
        Assert.DoesNotContain("pickup!", Output);
        item.SetIsCarriedRpc(false, 1, Vector3.zero);
        // Ours now; walk to the bell with it held low: its spot is inside the bell, so it goes 2 up.
        Play("wait 0.2\npress E\nlook 90 -65\ndown W\nwait 0.16\nup W\npress E");
        Assert.Contains("pickup!", Output);
        Assert.Contains("Dropping slightly up", Output);
    }

    [Fact]
    public void J10_EnemyHitsDeathRespawn()
    {
        Host();
        Play("wait 4\nlook 0 -24\npress E");
        var enemy = Find<Enemy>("Enemy1").transform;
        void Touch()
        {
            // Setup: the enemy roams, so no fixed input reaches it; the motor puts the player out of, then into, its hitbox.
            Self.Character.Motor.SetPosition(enemy.position + Vector3.right * 5);
            Play("wait 0.02");
            Self.Character.Motor.SetPosition(enemy.position + Vector3.right * 0.3f);
            Play("wait 0.02");
        }
        Touch();
        Assert.Equal(65, Self.Health);
        Play("wait 0.2");
        Assert.True(Vector3.Distance(enemy.position, At) > 1.5f);
        Touch();
        Assert.Equal(65, Self.Health);
        Play("wait 3");
        Touch();
        Assert.Equal(30, Self.Health);
        Play("wait 3");
        Touch();
        Assert.Equal(0, Self.Health);
        Carried(false, Item);
        Play("wait 3.1\nshow");
        Assert.Equal(100, Self.Health);
        Assert.Equal(GameObject.Find("PlayerSpawn").transform.position, At);
        Assert.Contains("ui pb_health 100 visible", Output);
    }

    [Fact]
    public void J10_DeadRules()
    {
        Host();
        Play("down LeftShift\nwait 3\nup LeftShift\nterm kill\nwait 0.1");
        Assert.Equal(0, Self.Health);
        // A dead player is neither hit nor killed again: one respawn, 3 s after the first kill.
        Self.DamageFromEnemy(Find<Enemy>("Enemy1"));
        Play("term kill\nwait 2.8");
        Assert.Equal(0, Self.Health);
        Assert.Equal(Vector3.zero, Self.Character.DamageVelocity);
        Play("wait 0.12");
        Assert.Equal((100f, 100f), (Self.Health, Self.Stamina));
        Play("down W\nwait 0.5\nup W");
        Assert.Equal(15.8f, At.z, 2);
    }

    [Fact]
    public void J11_DeathPlane()
    {
        Host();
        // Carry the item straight down in noclip, through the ground, to the plane at y -20.
        Play("wait 4\nlook 0 -24\npress E\nterm tc\nlook 0 -65\ndown W\nwait 2\nup W\nwait 0.1");
        Assert.Equal(0, Self.Health);
        Play("wait 1");
        Near(GameObject.Find("ItemReset").transform.position + new Vector3(0, -0.25f, 0), Item.transform.position);
    }

    [Fact]
    public void J12_HelpAndBillboards()
    {
        Host();
        Play("wait 3\ndown H\nwait 0.5\nup H\nwait 9.4\nshow");
        // Enemy1 (asleep, far from the lobby) is 51.6° right of the camera's forward: the arrow adds 180.
        Assert.Contains("ui vePizza visible rotation 232", Output);
        Assert.Contains("light HelpLight (6.00, 41.60, 11.00)", Output);
        Play("wait 1");
        Assert.False(Find<UIDocument>("Overlay").rootVisualElement.Q<VisualElement>("vePizza").visible);
        Assert.False(Find<Light>("HelpLight").enabled);
        var bellText = Find<BellUI>("BellText").transform;
        var endText = Find<FaceCamera>("EndGameText").transform;
        Assert.Equal(0, Vector3.Angle(bellText.forward, Cam.position - bellText.position), 1);
        Play("show BellText");
        Assert.Contains("BellText (8.50, 41.60, 11.00) active angles (0.00, 270.00, 0.00)", Output);
        Assert.Equal(180, Vector3.Angle(endText.forward, Cam.position - endText.position), 1);
    }
}
