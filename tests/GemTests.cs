using UnityEngine;
using Xunit;
using C = CharacterManager.Characters;

public class GemTests : GemsZoneTest
{
    [Fact]
    public void GarnetLiftsBlockThrowsItOntoPlateAndSmashesEmptyHanded()
    {
        EnterZone("Zone_Gems");
        Assert.True(RunUntil(() => Saved("Dialog_GemSwitchTutorial") && GM.state == GM.GameState.Game, 8f));
        Assert.True(GM.SG.CharacterUnlocked(C.Garnet));   // issue 14.3: the dialog's unlock is saved
        Stroke(5f, 1f, 6f, 2f, 7f, 1f);
        Assert.True(RunUntil(() => Get(C.Garnet).GetComponent<GarnetPickup>().Grabbing, 3f));
        Stroke(9f, 3.5f, 10f, 2f, 11f, 3.5f);
        Assert.True(RunUntil(() => Saved("State_Gems_Plate"), 3f));
        Stroke(5f, 9f, 6f, 7.5f, 7f, 9f);
        Assert.True(RunUntil(() => Saved("State_Gems_Rock"), 3f));
    }

    // Issues 23.5 and 23.17: a stun in the lift or in the throw's wind-up drops the block and ends the lift or throw there;
    // Garnet then lifts it again and throws it onto the plate.
    [Fact]
    public void StunInLiftOrThrowDropsBlockAndGarnetGoesOn()
    {
        Enter(C.Garnet);
        var garnet = Get(C.Garnet);
        var pickup = garnet.GetComponent<GarnetPickup>();
        var block = GameObject.Find("Block").transform;
        System.Action lift = () => {   // Steven walks up to the block, then Garnet lifts it
            var b = block.position;
            Stroke(b.x - 1.5f, b.y + 1f);
            Commands.Wait(2f);
            Stroke(b.x - 1f, b.y - 1f, b.x, b.y, b.x + 1f, b.y - 1f);
        };
        var log = Logged(_ => {
            lift();
            Assert.True(RunUntil(() => pickup.InProgress, 3f));
            garnet.Stun(0.5f);
            Commands.Wait(1.5f);
            Assert.False(pickup.InProgress);
            lift();
            Assert.True(RunUntil(() => pickup.Grabbing && !pickup.InProgress, 3f));
            Stroke(9f, 3.5f, 10f, 2f, 11f, 3.5f);
            Assert.True(RunUntil(() => garnet.GetComponent<GarnetThrow>().InProgress, 3f));
            garnet.Stun(0.5f);
            Commands.Wait(1.5f);
            lift();
            Assert.True(RunUntil(() => pickup.Grabbing, 3f));
            Stroke(9f, 3.5f, 10f, 2f, 11f, 3.5f);
            Assert.True(RunUntil(() => Saved("State_Gems_Plate"), 3f));
        });
        Assert.DoesNotContain("NullReferenceException", log);
    }

    // Issue 23.1: a whip aimed at the block and not used leaves no target behind: a whip at a hook out of reach is out of range.
    [Fact]
    public void WhipAtFarHookAfterUnusedWhipAtBlockIsOutOfRange()
    {
        Enter(C.Amethyst);
        var pull = Get(C.Amethyst).GetComponent<AmethystPull>();
        var at = Get(C.Amethyst).pos;
        var hook = new Vector3(15f, 7.5f);
        GameObject.Find("Hook").transform.position = hook;
        pull.Target(new GestureData(GestureShape.PullBackLine, at, new Vector3(6f, 2f), null, true));
        Assert.True(pull.InRange());
        pull.Target(new GestureData(GestureShape.PullBackLine, at, hook, null, true));
        Assert.False(pull.InRange());
    }

    // Issue 23.14: entering the barn makes no gem, unlocked or not.
    [Fact]
    public void BarnMakesNoGem()
    {
        GM.SG.UnlockCharacter(C.Garnet);
        EnterZone("Zone_Barn");
        var objects = (System.Collections.Generic.List<GameObject>)typeof(Engine).GetField("objects",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.DoesNotContain(objects, g => g != null && g.name == "Garnet(Clone)");
    }

    // Issue 14.3: only gems unlocked in the save spawn outside their own zones.
    [Fact]
    public void OnlyGemsUnlockedInSaveSpawn()
    {
        Enter(C.Pearl);
        Assert.Null(Get(C.Garnet));
        Assert.Null(Get(C.Amethyst));
        Assert.Same(Get(C.Pearl), GM.C.activeGem);
    }

    // Issue 14.6: a wind-up line drawn downwards winds a gear down; upwards winds it up.
    [Fact]
    public void WindUpLineWindsGearBothWays()
    {
        GM.SG.SetEvent("State_Gems_Gear", true);
        Enter(C.Amethyst);
        var gear = Object.FindObjectOfType<ActivateableWind>();
        Commands.Wait(0.1f);
        Assert.True(gear.activated);
        Stroke(12f, 7.6f, 12f, 6.1f, 12f, 7.5f, 12f, 6.1f);
        Assert.True(RunUntil(() => !gear.activated, 3f));
        Stroke(12f, 7.4f, 12f, 8.9f, 12f, 7.5f, 12f, 8.9f);
        Assert.True(RunUntil(() => gear.activated, 3f));
    }

    // A plain spear (the lit torch put out) leaves the unlit torch unlit; imbued by the lit torch, it lights it.
    [Fact]
    public void TwoFingerPullBackFiresSpearThatLitTorchImbues()
    {
        Enter(C.Pearl);
        var fire = GameObject.Find("Torch_Lit").GetComponent<Activateable>();
        System.Func<bool> throwing = () => System.Text.RegularExpressions.Regex.IsMatch(Commands.State(), "Pearl .* state Skill");
        fire.Activate(false);
        Commands.Stroke2(new[] { new Vector2(8f, 5f), new Vector2(6f, 5f) }, new[] { new Vector2(8f, 4f), new Vector2(6f, 4f) });
        Assert.True(throwing());
        Assert.True(RunUntil(() => !throwing(), 3f));
        Assert.False(Saved("State_Gems_Torch"));
        fire.Activate(true);
        Commands.Stroke2(new[] { new Vector2(8f, 5f), new Vector2(6f, 5f) }, new[] { new Vector2(8f, 4f), new Vector2(6f, 4f) });
        Assert.True(RunUntil(() => Saved("State_Gems_Torch"), 3f));
    }

    [Fact]
    public void GemTauntsWhenTwoEnemiesFight()
    {
        Enter(C.Garnet);
        AddEnemy("A", 10f, 3f).Spawn();
        AddEnemy("B", 10f, 6f).Spawn();
        Assert.True(RunUntil(() => System.Text.RegularExpressions.Regex.IsMatch(Commands.State(), "Garnet .* state Attack"), 3f));
    }

    // Pearl's spear thrown through Steven, then down through herself, hurts neither.
    [Fact]
    public void SpearPassesThroughTheCharacters()
    {
        Enter(C.Pearl);
        Commands.Stroke2(new[] { new Vector2(6f, 5f), new Vector2(8f, 5f) }, new[] { new Vector2(6f, 4f), new Vector2(8f, 4f) });
        Commands.Wait(2f);
        Commands.Stroke2(new[] { new Vector2(4f, 2f), new Vector2(4f, 4f) }, new[] { new Vector2(5f, 2f), new Vector2(5f, 4f) });
        Commands.Wait(2f);
        Assert.Equal(12, Get(C.Steven).Health);
        Assert.Equal(8, Get(C.Pearl).Health);
    }
}
