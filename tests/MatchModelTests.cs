/*
 * Unit tests of the match model that build a bare level with MatchScene and drive GameLogic,
 * abilities and map objects directly, with no UI. MatchScene.Create resets the engine host, game
 * logic and reward counters, builds the Level with its LevelData and an ActionManager, and starts
 * the game timer. The Add helpers then put spawn points, generators, players and abilities into
 * the static GameLogic lists, and Run advances the engine in 0.05 s steps. Each test except the
 * point-math one calls Create first, because the tests share that static state and the reward
 * counters.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Skills;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Server.Game.Actions;
using GameCore.Tools;
using UnityEngine;
using Xunit;

// A map with Level and LevelData, the action manager and spawn points, without the UI: players
// are put in by hand, as Level.SpawnPlayer would, with a bare CharController each.
static class MatchScene
{
    /// <summary>
    /// The player states that LevelData gets entries for; Create gives each entry speed 1 and
    /// duration 1.
    /// </summary>
    static readonly string[] stateNames = { "normal", "wounded", "stunned", "hanged", "dead", "escaped", "adrenaline" };

    /// <summary>
    /// Order matters here: the data path and the resets come before any object is built, one engine
    /// step follows the Gallows spawn point, and GameLogic.Init reads the finished LevelData before
    /// the timer is started.
    /// </summary>
    public static Level Create()
    {
        // Every test in this class shares this fixed temp folder as its game data path.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "match-model-tests"));
        EngineHost.Reset();
        // Reset is called only when an earlier Init has left a timer behind.
        if (GameLogic.gameTimer != null) GameLogic.Reset();
        // The reward counters are static, so without this a test would see rewards counted by the
        // test before it.
        RewardsController.ResetRewards();

        // The object is not kept; the tests reach the ActionManager only through static calls such
        // as ActionManager.Input.
        new GameObject("StateMachine").AddComponent<ActionManager>();
        var map = new GameObject("Map");
        var level = map.AddComponent<Level>();
        level.levelData = map.AddComponent<LevelData>();
        // DamageChainEndsInDeath steps DeathAction for at most 80 × 0.15 = 12 s, which is more
        // than these 10 s.
        level.levelData.deathTime = 10f;
        level.levelData.states = new LevelData.StateList
        {
            states = stateNames.Select(n => new LevelData.StateData { name = n, speed = 1f, duration = 1f }).ToArray()
        };
        // By the z = -y rule that AddGenerator uses, this Gallows stands at the 2D point (50, 50),
        // far from the objects that tests place near the origin.
        AddSpawn(SpawnType.Gallows, new Vector3(50f, 0f, -50f));
        EngineHost.Step(0.02f);

        GameLogic.Init(level.levelData);
        GameLogic.gameTimer.Start();
        return level;
    }

    /// <summary>
    /// distance is stored on the spawn point as given; SurvivorEscapesInsideExitRadius uses 3 as
    /// the reach of an exit.
    /// </summary>
    public static SpawnPoint AddSpawn(SpawnType type, Vector3 position, float distance = 0f)
    {
        var sp = new GameObject(type.ToString()).AddComponent<SpawnPoint>();
        sp.type = type;
        sp.distance = distance;
        sp.transform.position = position;
        return sp;
    }

    // Characters 0-3 are survivors and 100-103 maniacs (config.json).
    public static PlayerObject AddPlayer(int characterId, float x = 0f, float y = 0f)
    {
        // The player is set up by hand: state, character data, a 2D position and the ready flag.
        var player = new PlayerObject();
        player.state = new PlayerData { username = "bot" + characterId, ai = true, character = new StoragePlayerData_Character(characterId) };
        player.data = CharactersStorage.Characters[characterId];
        player.state.position.value = new Point(x, y);
        player.ready = true;

        var body = new GameObject(player.state.username);
        // The body stays inactive; its CharController serves as the player's entry in
        // Level.characters.
        body.SetActive(false);
        body.AddComponent<CharController>().playerObject = player;
        Level.instance.characters[player] = body.GetComponent<CharController>();

        GameLogic.players.Add(player);
        // The character decides the role (0-3 survivor, 100-103 maniac). Survivors get three empty
        // item slots and maniacs get none.
        if (player.state.role == Role.Survivor)
        {
            GameLogic.survivors.Add(player);
            for (int i = 0; i < 3; i++) player.slots.Add(new Cell<BaseItem>());
        }
        else GameLogic.maniacs.Add(player);
        return player;
    }

    public static T AddAbility<T>(PlayerObject player) where T : BaseAbility
    {
        // The ability's config is looked up by the class name of T, so T must match a config entry
        // by name, and the cast fails if the factory builds a different type.
        var ability = AbilityFactory.CreateAbility(CharactersStorage.GetAbility(typeof(T).Name));
        AbilityProcessor.AddAbility(player, ability);
        return (T)ability;
    }

    public static Generator AddGenerator(float x, float y)
    {
        var generator = new Generator();
        generator.Init();
        // The 2D y becomes scene -z, so AddGenerator(1, 0) stands at scene (1, 0, 0), one unit
        // from a player at the origin.
        generator.spawnPoint = AddSpawn(SpawnType.Generator, new Vector3(x, 0f, -y));
        EngineHost.Step(0.02f);
        GameLogic.generators.Add(generator);
        GameLogic.objects.Add(generator);
        return generator;
    }

    public static void Run(float seconds)
    {
        // Steps of 0.05 s until t reaches seconds: Run(10) makes about 200 steps, and float
        // rounding of t may add one more.
        for (float t = 0f; t < seconds; t += 0.05f) EngineHost.Step(0.05f);
    }
}

public class MatchModelTests
{
    [Fact]
    public void PointMathUsesDegreesAndUnityYaw()
    {
        var p = new Point(3f, 4f);
        // A 3-4-5 triangle: both the length of (3, 4) and its distance from the origin are 5.
        Assert.Equal(5f, p.Length(), 4);
        Assert.Equal(5f, new Point(0f, 0f).Distance(p), 4);
        // From (1, 1) to (1, 5) runs straight along +y, which Direction reports as 90, so angles
        // are in degrees counted from +x.
        Assert.Equal(90f, new Point(1f, 1f).Direction(new Point(1f, 5f)), 3);
        var turned = new Point(1f, 0f).Rotate(90f);
        Assert.Equal(0f, turned.x, 4);
        Assert.Equal(1f, turned.y, 4);
        Assert.Equal(turned, Point.FromAngle(90f).SetLength(1f));
        // SetLength changes p itself: (3, 4) scaled to length 10 becomes (6, 8).
        p.SetLength(10f);
        Assert.Equal(new Point(6f, 8f), p);
        // Point.Empty carries the empty mark while the zeroed default does not, so empty is a
        // separate flag and not a check for zero.
        Assert.True(Point.Empty.empty);
        Assert.False(default(Point).empty);

        // A 2D angle a faces the yaw a + 90, as CharController and SpawnPoint turn it.
        var forward = Quaternion.Euler(0f, 30f + 90f, 0f) * Vector3.forward;
        // With a = 30 the yaw is 120, and the forward vector of that yaw must share x and z with
        // the converted point.
        var fromAngle = Point.FromAngle(30f).Convert2DToTopDown();
        Assert.Equal(forward.x, fromAngle.x, 4);
        Assert.Equal(forward.z, fromAngle.z, 4);
    }

    [Fact]
    public void RepairFillsGeneratorAndCreditsTheRepairer()
    {
        MatchScene.Create();
        var generator = MatchScene.AddGenerator(1f, 0f);
        var survivor = MatchScene.AddPlayer(0);
        // Before Analyze, the survivor is made to see the generator by hand, as in each repair and
        // unlock test here.
        survivor.SetVisible(generator, true);
        var repair = MatchScene.AddAbility<Repair>(survivor);

        Assert.True(repair.Analyze(true, true));
        // The test expects progress between 0.4 and 0.6 after 10 s, so a full repair by character
        // 0 takes about 20 s, and the further 11 s (21 s in all) must finish it.
        MatchScene.Run(10f);
        Assert.Equal(PlayerActivity.Repair, survivor.state.activity.value);
        Assert.InRange(generator.repairProgress.value, 0.4f, 0.6f);
        Assert.False(generator.repaired.value);
        MatchScene.Run(11f);

        Assert.True(generator.repaired.value);
        // A single full repair gives the repairer a completed-repair count of 1, and the ability
        // is no longer busy.
        Assert.Equal(1, RewardsController.dictionaryRewardRepairingComplete[survivor]);
        Assert.False(repair.busy);
    }

    [Fact]
    public void ManiacBreaksAndExplodesGenerator()
    {
        MatchScene.Create();
        var generator = MatchScene.AddGenerator(1f, 0f);
        var maniac = MatchScene.AddPlayer(100);
        var survivor = MatchScene.AddPlayer(0);
        // The generator starts at half progress.
        generator.RepairByCharacter(survivor, 0.5f);
        int explosions = 0;
        generator.explodeStream.Listen(() => explosions++);

        // From 0.5, one hit leaves between 0.16 and 0.17, and the second hit brings progress to 0
        // instead of below it.
        generator.Hit(maniac, 1.01f, 1f);
        Assert.InRange(generator.repairProgress.value, 0.16f, 0.17f);
        generator.Hit(maniac, 1.01f, 1f);
        Assert.Equal(0f, generator.repairProgress.value);

        // Explode fires explodeStream once; after that Repair rejects the generator until a single
        // 6 s GeneratorUpdate makes it a target again.
        generator.Explode();
        Assert.Equal(1, explosions);
        var repair = MatchScene.AddAbility<Repair>(survivor);
        survivor.SetVisible(generator, true);
        Assert.False(repair.CheckTarget(generator, false));
        generator.GeneratorUpdate(6f);
        Assert.True(repair.CheckTarget(generator, false));
    }

    [Fact]
    public void BreakDoorTakesThreeHits()
    {
        MatchScene.Create();
        var maniac = MatchScene.AddPlayer(100);
        // The door's scene position (1, 0, 0) is one unit from the maniac at the origin.
        var door = new Door { spawnPoint = MatchScene.AddSpawn(SpawnType.Door, new Vector3(1f, 0f, 0f)) };
        EngineHost.Step(0.02f);
        GameLogic.doors.Add(door);
        // Taking the count before the test keeps the check independent of the counter's starting
        // value.
        int hits = 0, doorsBefore = RewardsController.maniakDoorCount;
        door.hitStream.Listen(hitter => { Assert.Same(maniac, hitter); hits++; });
        var breakDoor = MatchScene.AddAbility<BreakDoor>(maniac);

        Assert.True(breakDoor.Analyze(true, true));
        // Within 8 s the door must take three hits from this maniac, reach hp 0 or below, add one
        // to the maniac's door count and stop being a BreakDoor target.
        MatchScene.Run(8f);

        Assert.Equal(3, hits);
        Assert.True(door.hp.value <= 0f);
        Assert.Equal(doorsBefore + 1, RewardsController.maniakDoorCount);
        Assert.False(breakDoor.CheckTarget(door, true));
    }

    [Fact]
    public void UnlockOpensChestOnce()
    {
        MatchScene.Create();
        var survivor = MatchScene.AddPlayer(0);
        var chest = new Chest { spawnPoint = MatchScene.AddSpawn(SpawnType.Chest, new Vector3(1f, 0f, 0f)), gold = 10 };
        EngineHost.Step(0.02f);
        GameLogic.chests.Add(chest);
        survivor.SetVisible(chest, true);
        var unlock = MatchScene.AddAbility<Unlock>(survivor);
        int openedReports = 0;
        // Counts only the progress updates seen after opened is set; exactly one means the chest
        // reports its opening once and then stops updating.
        chest.unlockProgress.ListenUpdates(val => { if (chest.opened) openedReports++; });

        Assert.True(unlock.Analyze(true, true));
        MatchScene.Run(4f);

        Assert.True(chest.opened);
        // An opened chest reports state 1.
        Assert.Equal(1f, chest.GetState());
        Assert.Equal(1, openedReports);
        Assert.False(unlock.busy);
    }

    [Fact]
    public void DamageChainEndsInDeath()
    {
        MatchScene.Create();
        var maniac = MatchScene.AddPlayer(100);
        var survivor = MatchScene.AddPlayer(1);
        // Damage goes through GameLogic.Input, as a hit from the maniac would.
        Action hit = () => GameLogic.Input(maniac, survivor, ActionManager.PlayerAction.Damage, false);

        // The first hit gives adrenaline, which after 1.5 s has turned into wounded, since every
        // state in this LevelData lasts 1 s.
        hit();
        Assert.Equal(PlayerState.Adrenaline, survivor.state.state.value);
        MatchScene.Run(1.5f);
        Assert.Equal(PlayerState.Wounded, survivor.state.state.value);
        Assert.True(survivor.state.isWounded.value);

        // A second hit stuns the wounded survivor and clears the wounded flag; a third hit hangs
        // it.
        hit();
        Assert.Equal(PlayerState.Stunned, survivor.state.state.value);
        Assert.False(survivor.state.isWounded.value);
        hit();
        Assert.True(survivor.state.isHanged.value);
        // After three hits the hit and catch counters add up to 2.
        Assert.Equal(2, RewardsController.maniakHitCount + RewardsController.maniakCatchCount);

        // DeathAction is stepped 0.15 s at a time until the survivor is dead, at most 80 times (12
        // s), which is past the 10 s deathTime.
        for (int i = 0; i < 80 && !survivor.state.isDead.value; i++) DeathAction.Step(survivor, 0.15f);
        Assert.Equal(PlayerState.Dead, survivor.state.state.value);
    }

    [Fact]
    public void SurvivorEscapesInsideExitRadius()
    {
        MatchScene.Create();
        // The exit stands at scene (10, 0, 0) with distance 3.
        var exit = new Exit { spawnPoint = MatchScene.AddSpawn(SpawnType.Exit, new Vector3(10f, 0f, 0f), 3f) };
        EngineHost.Step(0.02f);
        GameLogic.exits.Add(exit);
        var survivor = MatchScene.AddPlayer(2, 5f, 0f);

        // At x = 5 the survivor is 5 from the exit, outside 3, so it does not escape; at x = 8.5
        // it is 1.5 away and escapes.
        EscapeAction.Step(survivor);
        Assert.False(survivor.state.isEscaped.value);
        survivor.state.position.value = new Point(8.5f, 0f);
        EscapeAction.Step(survivor);

        Assert.True(survivor.state.isEscaped.value);
    }

    [Fact]
    public void AnalyzeReportsReachOfAChest()
    {
        MatchScene.Create();
        var survivor = MatchScene.AddPlayer(0);
        // The chest is 10 units from a survivor at the origin.
        var chest = new Chest { spawnPoint = MatchScene.AddSpawn(SpawnType.Chest, new Vector3(10f, 0f, 0f)) };
        EngineHost.Step(0.02f);
        GameLogic.chests.Add(chest);
        survivor.SetVisible(chest, true);
        var unlock = MatchScene.AddAbility<Unlock>(survivor);
        // status starts at Active, so Available or OutOfReach can only come from abilityStream.
        AbilityStatus status = AbilityStatus.Active;
        survivor.abilityStream.Listen(res => status = res.status);

        // Analyze(false, false) only reports reach: OutOfReach at 10 units, Available at 1 unit,
        // and the ability never turns busy.
        Assert.False(unlock.Analyze(false, false));
        Assert.Equal(AbilityStatus.OutOfReach, status);
        survivor.state.position.value = new Point(9f, 0f);
        Assert.True(unlock.Analyze(false, false));
        Assert.Equal(AbilityStatus.Available, status);
        Assert.False(unlock.busy);
    }

    [Fact]
    public void ToolBoxSpeedsUpRepairAndDrains()
    {
        MatchScene.Create();
        var generator = MatchScene.AddGenerator(1f, 0f);
        var survivor = MatchScene.AddPlayer(3);
        survivor.SetVisible(generator, true);
        MatchScene.AddAbility<Repair>(survivor).Analyze(true, true);
        var toolBox = ItemFactory.CreateItem(CharactersStorage.Items["ToolBox1"]);
        ItemProcessor.AddItem(survivor, toolBox);

        // UseItem through ActionManager must activate the box. Within 15 s the repair must finish
        // and the box's amount must fall below 0.1.
        ActionManager.Input(survivor, ActionManager.PlayerAction.UseItem, toolBox);
        Assert.True(toolBox.active.value);
        MatchScene.Run(15f);

        Assert.True(generator.repaired.value);
        Assert.True(toolBox.amount.value < 0.1f);
    }

    [Fact]
    public void CourageSkillSpeedsUpRepairProgress()
    {
        MatchScene.Create();
        var generator = MatchScene.AddGenerator(1f, 0f);
        var survivor = MatchScene.AddPlayer(0);
        // On a device whose locale writes a decimal comma, the config's "-0.2" reads the same.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        BaseSkill courage;
        // Skill config entry 4 is built at level 3.
        try { courage = SkillFactory.CreateSkill(CharactersStorage.Skills[4], 3); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.IsType<Courage>(courage);

        courage.Activate(survivor);
        generator.RepairByCharacter(survivor, 0.5f);

        // The duration modifier 0.8 matches 1 - 0.2, and adding 0.5 repair progress gives 0.65
        // instead of 0.5.
        Assert.Equal(0.8f, survivor.GetModifier("repair.duration"), 3);
        Assert.Equal(0.65f, generator.repairProgress.value, 3);
    }

    [Fact]
    public void SpreadKeepsFarthestSpawnPoints()
    {
        MatchScene.Create();
        // Three points lie close together at x = 0, 1 and 2, and one lies apart at x = 30.
        var points = new[] { 0f, 1f, 2f, 30f }.Select(x => MatchScene.AddSpawn(SpawnType.Generator, new Vector3(x, 0f, 0f))).ToList();
        EngineHost.Step(0.02f);

        // Keeping 2 of 4 must keep the point at 30 and one point from the group, at least 28
        // apart, and mark the other two hidden.
        var kept = Generator.InitObjectsSpreaded(points, 2);

        Assert.Equal(2, kept.Count);
        Assert.Equal(2, points.Count(sp => sp.hidden));
        Assert.True(kept[0].position.Distance(kept[1].position) >= 28f);
    }
}
