/*
 * Drives the stub game through the plug-in's patches. Start resets the loadout and begins an
 * expedition on a given level at t=100, and Frame sets the clock and runs one objective update.
 * Each test then checks health, loadout, posted sounds, fog, the objective timer or the game
 * state.
 */
using Gear;
using LevelGeneration;
using Player;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time: they share the game's static state and Harmony's
// process-wide patches.
public class JobTests
{
    static readonly WardenObjectiveManager Objectives = new();
    /// <summary>
    /// Local, Ammo and Timer are the instances the game's statics hand out, so the plug-in changes
    /// the same objects the tests reset and check.
    /// </summary>
    static readonly PlayerAgent Local = PlayerManager.GetLocalPlayerAgent();
    static readonly BulletWeapon Rifle = new() { ArchetypeName = "Rifle" };
    static readonly Shotgun Shotgun = new() { ArchetypeName = "Shotgun" };
    static readonly AmmoStorage Ammo = PlayerBackpackManager.LocalBackpack.AmmoStorage;
    static readonly PUI_ObjectiveTimer Timer = GuiManager.PlayerLayer.m_objectiveTimer;

    static JobTests()
    {
        Local.FPItemHolder.Children.AddRange([Rifle, Shotgun]);
        new Zenvevel.Ordnance.BasePlugin().Load();
    }

    // Leaves whatever level ran before, then starts a fresh expedition on this one at t=100.
    static void Start(uint level)
    {
        // A frame outside InLevel drops whatever the previous level left running, as
        // LeavingTheLevelClearsFogDamageAndBomb shows for fog damage and the bomb.
        GameStateManager.ChangeState(eGameStateName.AfterLevel);
        Frame(0);
        (Ammo.StandardAmmo.AmmoInPack, Ammo.SpecialAmmo.AmmoInPack, Ammo.ClassAmmo.AmmoInPack) = (300, 100, 50);
        (Rifle.m_clip, Shotgun.m_clip, Local.Damage.Health) = (30, 8, 100);
        EnvironmentStateManager.Fog = 0;
        Local.Sound.Posted.Clear();
        RundownManager.Current.m_activeExpedition.LevelLayoutData = level;
        GameStateManager.ChangeState(eGameStateName.InLevel);
        Time.time = 100;
        Objectives.OnLocalPlayerStartExpedition();
    }

    static void Frame(float time)
    {
        Time.time = time;
        Objectives.UpdateFromInLevel();
    }

    static void Infect(PlayerAgent agent, float infection) =>
        agent.ReceiveModification(new EV_ModificationData { infection = infection });

    static float[] Loadout() =>
        [Rifle.m_clip, Shotgun.m_clip, Ammo.StandardAmmo.AmmoInPack, Ammo.SpecialAmmo.AmmoInPack, Ammo.ClassAmmo.AmmoInPack];

    [Fact]
    public void Level200EmptiesBackpackAndClipsAtStart()
    {
        Start(7);
        Assert.Equal([30, 8, 300, 100, 50], Loadout());
        // Level 7 keeps the full loadout, while level 200 empties both clips and all three packs.
        Start(200);
        Assert.Equal([0, 0, 0, 0, 0], Loadout());
    }

    [Fact]
    public void Level666FogHurtsOnlyAfterSecondarySolveAndDelay()
    {
        Start(666);
        Objectives.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.MainLayer);
        // A main solve plus a frame at t=200 leaves infection harmless.
        Frame(200);
        Infect(Local, 0.5f);
        Assert.Equal(100, Local.Damage.Health);

        Objectives.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.SecondaryLayer);
        // The secondary solve came at t=200, so no damage at 226 but damage at 228 puts the delay
        // between 26 and 28 seconds.
        Frame(226);
        Infect(Local, 0.5f);
        Assert.Equal(100, Local.Damage.Health);

        Frame(228);
        var other = new PlayerAgent();
        Infect(other, 0.5f);
        Infect(other, 0f);
        // Local loses 1 point while other, which got both infections, keeps 100.
        Assert.Equal(99, Local.Damage.Health);
        Assert.Equal(100, other.Damage.Health);
    }

    [Fact]
    public void Level3000BombKillsAtExpiryAndEndsLevelFiveSecondsLater()
    {
        Start(3000);
        Frame(400);
        Assert.True(Timer.Visible);
        Assert.Contains("SELF DESTRUCT SEQUENCE", Timer.Title);
        // Started at t=100 with 1800 seconds in all, the bomb has 1500 left at t=400 and runs out
        // at t=1900, which the 1899 and 1901 frames straddle.
        Assert.Equal((1500, 1800), (Timer.TimeLeft, Timer.TotalTime));

        Frame(1899);
        Assert.Equal(100, Local.Damage.Health);
        Frame(1901);
        Assert.Equal(0, Local.Damage.Health);
        Assert.Equal([AK.EVENTS.STICKYMINEEXPLODE, AK.EVENTS.SCOUT_DEATH_SCREAM, AK.EVENTS.DISTANT_ROAR_TANK], Local.Sound.Posted);
        Assert.Equal(3u, EnvironmentStateManager.Fog);

        // The level is still on at t=1906 and over at t=1907, five to six seconds after the frame
        // that detonated.
        Frame(1906);
        Assert.Equal(eGameStateName.InLevel, GameStateManager.CurrentStateName);
        Frame(1907);
        Assert.Equal(eGameStateName.AfterLevel, GameStateManager.CurrentStateName);
    }

    [Fact]
    public void Level3000MainSolveDefusesBomb()
    {
        Start(3000);
        // A secondary solve does not defuse; the timer still shows at t=400.
        Objectives.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.SecondaryLayer);
        Frame(400);
        Assert.True(Timer.Visible);

        Objectives.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.MainLayer);
        Frame(500);
        Assert.False(Timer.Visible);
        Frame(2000);
        Assert.Equal(100, Local.Damage.Health);
        Assert.Empty(Local.Sound.Posted);
    }

    [Fact]
    public void LeavingTheLevelClearsFogDamageAndBomb()
    {
        Start(666);
        Objectives.OnLocalPlayerSolvedObjectiveItem(LG_LayerType.SecondaryLayer);
        Frame(128);
        GameStateManager.ChangeState(eGameStateName.AfterLevel);
        Frame(129);
        GameStateManager.ChangeState(eGameStateName.InLevel);
        // The frame at 128 is 28 seconds after the solve at t=100, past the delay measured above,
        // yet after the frame outside the level infection does no damage.
        Infect(Local, 0.5f);
        Assert.Equal(100, Local.Damage.Health);

        Start(3000);
        GameStateManager.ChangeState(eGameStateName.AfterLevel);
        Frame(2000);
        Assert.Equal(100, Local.Damage.Health);
        Assert.Empty(Local.Sound.Posted);
    }
}
