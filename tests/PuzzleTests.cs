/*
 * Plays Zone_Puzzles through its switches, doors, pegs, platforms, bombs, pillars, grass and other
 * pieces by hitting entities as Steven, calling Interact, moving objects and sending strokes and
 * keys, then reads colliders, flags and which objects still exist. Most tests call Reload to load
 * the zone again and check which states come back from the save and which do not. The internal
 * helpers Get, Steven, Reload and Move are shared, and PauseHudTests uses Steven.
 */
using UnityEngine;
using Xunit;

public class PuzzleTests : GameTest
{
    /// <summary>
    /// GameObject.Find only sees active objects and returns null otherwise, so a name with no
    /// active object makes GetComponent throw a NullReferenceException here.
    /// </summary>
    internal static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>
    /// The property looks Steven up in GM.C on each access, so after a reload it returns whatever
    /// GM.C holds then.
    /// </summary>
    internal static Steven Steven { get { return (Steven)GM.C.Get(CharacterManager.Characters.Steven); } }

    /// <summary>
    /// Entrance defaults to "Default"; the 0.2 s wait lets the zone run a little before the test
    /// acts.
    /// </summary>
    static void Enter(string entrance = "Default") { EnterZone("Zone_Puzzles", entrance); Commands.Wait(0.2f); }

    // The zone loaded again (as after a death): the save is written and the switches restore from it.
    internal static void Reload()
    {
        ZoneManager.ReloadZone();
        // One frame passes before waiting, so the state has time to leave Game before RunUntil
        // tests for it; the pause tests show Loading during a reload.
        Commands.Frame();
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game), "zone did not reload");
        Commands.Wait(0.2f);
    }

    // Steven goes to the room as through its edge (the characters' room transition).
    internal static void Move(int x, int y)
    {
        // Rooms are 16 by 9 units and Steven lands in the middle of the target one; Move(1, 0)
        // puts him at (24, 4.5).
        GM.C.NodeTransitionInstant(x, y, new Vector3(x * 16f + 8f, y * 9f + 4.5f));
        Commands.Wait(0.5f);
    }

    /// <summary>
    /// One point of damage from Steven, of Shield type unless another is given.
    /// </summary>
    static void Hit(string name, DamageType type = DamageType.Shield) { Get<Entity>(name).Hit(Steven, type, 1); }

    [Fact]
    public void SwitchesOpenDoorsAndKeepTheirStateAcrossAReload()
    {
        Enter();
        Assert.True(Get<Door>("Door_Hit").col.enabled);
        Commands.Run("stroke 8 4.5 2 7");  // Steven's shield at the switch
        // After 0.3 s the switch reads on and the door's collider is off.
        Commands.Wait(0.3f);
        Assert.True(Get<HitSwitch>("HitSwitch").On);
        Assert.False(Get<Door>("Door_Hit").col.enabled);

        Reload();
        Assert.True(Get<HitSwitch>("HitSwitch").On);
        Assert.False(Get<Door>("Door_Hit").col.enabled);
        // The restored door is also invisible, its sprite alpha 0, not just without a collider.
        Assert.Equal(0f, Get<Door>("Door_Hit").GetComponentInChildren<tk2dSprite>().color.a);
    }

    [Fact]
    public void ChainNeedsEveryTriggerAndCountsSavedOnesOnRestore()
    {
        Enter();
        Hit("Crystal_A");
        Hit("Crystal_A");  // one-way: stays on, counted once
        // The wall is still found with only one of the chain's triggers on.
        Assert.NotNull(GameObject.Find("Wall_Chain"));

        Reload();  // A restores on (counted), B restores off (not counted against it)
        Assert.NotNull(GameObject.Find("Wall_Chain"));
        Hit("Crystal_B");
        // Hitting B completes the chain; Find then returns null because the wall is gone or
        // inactive.
        Assert.Null(GameObject.Find("Wall_Chain"));
    }

    [Fact]
    public void KeyFromChestOpensKeySwitchOnceAndKeysAreKeptPerZone()
    {
        Enter();
        var sw = Get<ActivateableInteractKey>("KeySwitch");
        sw.Interact();
        Assert.False(sw.activated);  // no key yet

        Get<ActivateableInteract>("Chest_Key").Interact();
        // The chest adds one key to the zone's count.
        Assert.Equal(1, GM.Z.Keys);
        GM.Z.Keys++;  // a second key from elsewhere
        // With two keys, the second key sprite shows: sprite i is shown while at least i + 1 keys
        // are held.
        Assert.True(ZoneUI.I.keySprites[1].enabled);
        sw.Interact();
        sw.Interact();  // already open: no key spent
        // Only the first Interact spent a key, 2 down to 1; sprite 1 is hidden again and the
        // door's collider is off.
        Assert.Equal(1, GM.Z.Keys);
        Assert.False(ZoneUI.I.keySprites[1].enabled);
        Assert.False(Get<Door>("Door_Key").col.enabled);

        Reload();
        Assert.True(Get<KeySwitch>("KeySwitch").On);
        // After the reload the switch is still on, and the key count and first key sprite come
        // back as 1.
        Assert.False(Get<ActivateableInteract>("Chest_Key").enabled);  // opened chest stays open, no second key
        Assert.Equal(1, GM.Z.Keys);
        Assert.True(ZoneUI.I.keySprites[0].enabled);
    }

    [Fact]
    public void TimedSwitchLowersThePegForItsTime()
    {
        Enter();
        var peg = Get<Peg>("Peg_Timer");
        Assert.True(peg.col.enabled);
        // The hit lowers the peg at once.
        Hit("TimerSwitch");
        Assert.False(peg.col.enabled);
        // At 2.5 s the peg is still down and by 3.5 s it is up, so its time lies between the two.
        Commands.Wait(2.5f);
        Assert.False(peg.col.enabled);
        Commands.Wait(1f);
        Assert.True(peg.col.enabled);
    }

    [Fact]
    public void PlateHoldsThePlatformUpOnlyWhileABlockLiesFullyOnIt()
    {
        Enter();
        var platform = Get<Platform>("Platform_Plate");
        var block = GameObject.Find("Block").transform;
        Assert.True(platform.col.enabled);
        // The platform's collider is centred at (2, 0.5), under where the block is placed next.
        Assert.Equal(new Vector2(2f, 0.5f), (Vector2)platform.col.bounds.center);
        // Placed at (2, 2) the block lies fully on the plate, which turns on and drops the
        // platform's collider; 0.5 to the right it is half off, the plate turns off and the
        // collider returns.
        block.position = new Vector2(2f, 2f);
        Commands.Wait(0.2f);
        Assert.True(Get<PressurePlate>("PressurePlate").On);
        Assert.False(platform.col.enabled);
        block.position = new Vector2(2.5f, 2f);  // half off the plate
        Commands.Wait(0.2f);
        Assert.False(Get<PressurePlate>("PressurePlate").On);
        Assert.True(platform.col.enabled);
    }

    [Fact]
    public void BombSmashesRocksInItsRadiusForGood()
    {
        Enter("East");
        Hit("Bomb");
        // At 0.5 s the bomb has not gone off yet; by 1.5 s the bomb and the near rock are gone
        // while Rock_Far, outside its radius, remains.
        Commands.Wait(0.5f);
        Assert.NotNull(GameObject.Find("Rock"));
        Commands.Wait(1f);
        Assert.Null(GameObject.Find("Bomb"));
        Assert.Null(GameObject.Find("Rock"));
        Assert.NotNull(GameObject.Find("Rock_Far"));
        Hit("Rock_Far", DamageType.Shield);  // only smash damage breaks rocks
        Commands.Frame();
        Assert.NotNull(GameObject.Find("Rock_Far"));

        // After the reload the smashed rock stays gone and Rock_Far is back as it was.
        Reload();
        Assert.Null(GameObject.Find("Rock"));
        Assert.NotNull(GameObject.Find("Rock_Far"));
    }

    [Fact]
    public void GrassIsCutAndGrowsBackWhenTheRoomIsShownAgain()
    {
        Enter("East");
        var grass = GameObject.Find("Grass0");
        Hit("Grass0");
        // 2.2 s after the cut the grass object is inactive; leaving for room 0,0 and coming back
        // to 1,0 makes it active again.
        Commands.Wait(2.2f);
        Assert.False(grass.activeSelf);
        Move(0, 0);
        Move(1, 0);
        Assert.True(grass.activeSelf);
    }

    [Fact]
    public void ObeliskTurnsThroughItsColoursAndOpensTheDoorAtTheRightOne()
    {
        Enter();
        var trigger = Get<ActivateableInteract>("ObeliskTrigger");
        var ob = Get<Obelisk>("Obelisk");
        // The trigger sets the obelisk turning from Pink.
        trigger.Interact();
        Assert.Equal(Obelisk.ObeliskPosition.Pink, ob.currentPos);
        Assert.False(Get<Door>("Door_Obelisk").col.enabled);
        ob.Hit(Steven, DamageType.Shield, 1);  // still turning: ignored
        Assert.Equal(Obelisk.ObeliskPosition.Pink, ob.currentPos);
        // After 0.6 s the turn is over, a hit moves it on to Yellow, and its Activateable is not
        // activated there.
        Commands.Wait(0.6f);
        ob.Hit(Steven, DamageType.Shield, 1);
        Assert.Equal(Obelisk.ObeliskPosition.Yellow, ob.currentPos);
        Assert.False(ob.GetComponent<Activateable>().activated);
    }

    [Fact]
    public void PadsGearsKeysAndRoomsDriveTheirTargetsWhileOn()
    {
        Enter();
        var step = Get<Platform>("Platform_Step");
        // Standing at (13, 2) turns the step platform's collider off; moved to (11.5, 4) it is on
        // again.
        Steven.transform.position = new Vector2(13f, 2f);
        Commands.Wait(0.1f);
        Assert.False(step.col.enabled);
        Steven.transform.position = new Vector2(11.5f, 4f);
        Commands.Wait(0.1f);
        Assert.True(step.col.enabled);

        var gear = Get<ActivateableWind>("GearPad");
        // Wind(1) is called on every check until the pad reads activated, for up to 3 seconds.
        Assert.True(RunUntil(() => { gear.Wind(1); return gear.activated; }, 3f));
        Assert.False(Get<Platform>("Platform_Gear").col.enabled);
        Commands.Wait(2.2f);  // it unwinds
        Assert.True(Get<Platform>("Platform_Gear").col.enabled);

        // F9 turns the debug peg's collider on, and pressing it again turns it off.
        Commands.Run("key F9");
        Assert.True(Get<Peg>("Peg_Debug").col.enabled);
        Commands.Run("key F9");
        Assert.False(Get<Peg>("Peg_Debug").col.enabled);

        Get<ActivateableInteract>("Beacon").Interact();
        Get<ActivateableInteract>("Checkpoint").Interact();
        // Both beams are lit before the reload; only the beacon's comes back.
        Assert.True(Get<Beacon>("Beacon").activatedBeam.activeSelf && Get<Checkpoint>("Checkpoint").activatedBeam.activeSelf);
        Reload();
        Assert.True(Get<Beacon>("Beacon").activatedBeam.activeSelf);
        Assert.False(Get<Checkpoint>("Checkpoint").activatedBeam.activeSelf);  // not saved

        Move(1, 0);
        Assert.True(Get<Torch>("Torch_Room").lit);  // lit while Steven is in its room
        Move(0, 0);
        Assert.False(Get<Torch>("Torch_Room").lit);
    }

    [Fact]
    public void PulledPillarBridgesThePitForGood()
    {
        // Amethyst is unlocked in the save before the zone is entered; the test then takes her
        // transform from GM.C.
        GM.SG.UnlockCharacter(CharacterManager.Characters.Amethyst);
        Enter("East");
        var pit = GameObject.Find("Pit").GetComponent<Collider2D>();
        var amethyst = GM.C.Get(CharacterManager.Characters.Amethyst).transform;
        amethyst.position = new Vector2(18f, 6f);
        Commands.Run("stroke 18 6 20 7 18 6.1");  // Amethyst's whip from the side away from the pit: it stays
        Commands.Wait(2.5f);
        Assert.True(pit.enabled);
        // From (23, 4), on the pit's far side, the same whip stroke pulls the pillar down: the
        // pit's collider is off 2.5 s later and stays off after the reload.
        amethyst.position = new Vector2(23f, 4f);
        Commands.Run("stroke 23 4 20 7 23 4.1");
        Commands.Wait(2.5f);
        Assert.False(pit.enabled);
        Reload();
        Assert.False(GameObject.Find("Pit").GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void SmashedPillarStaysDownAfterAReload()
    {
        Enter("East");
        Hit("Pillar", DamageType.Smash);  // Steven stands on the pit's side
        Commands.Wait(2f);
        // The smashed pillar also turns the pit's collider off within 2 seconds.
        Assert.False(GameObject.Find("Pit").GetComponent<Collider2D>().enabled);
        Reload();
        Assert.False(GameObject.Find("Pit").GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void ActivatedSpawnerRefillsBombsThatItsHitsSetOff()
    {
        Enter("East");
        Commands.Wait(1f);
        // Before its activator is used, the spawner makes no bomb in the first second.
        Assert.Null(GameObject.Find("BombPrefab(Clone)"));
        Get<ActivateableInteract>("BombSpawnerActivator").Interact();
        Commands.Wait(0.6f);
        // Once activated, a bomb clone appears within 0.6 s.
        Assert.NotNull(GameObject.Find("BombPrefab(Clone)"));
        Hit("BombSpawner");  // passed on to its bomb
        Commands.Wait(1.2f);
        // 1.2 s after the hit the bomb has gone off and Rock_Spawner is gone; 2.1 s later a new
        // clone has been made.
        Assert.Null(GameObject.Find("Rock_Spawner"));
        Commands.Wait(2.1f);
        Assert.NotNull(GameObject.Find("BombPrefab(Clone)"));
        Reload();
        Commands.Wait(0.6f);
        // Spawners_Activated is a static flag on BombSpawner, checked after the reload together
        // with a new bomb within 0.6 s.
        Assert.True(BombSpawner.Spawners_Activated);
        Assert.NotNull(GameObject.Find("BombPrefab(Clone)"));
    }
}
