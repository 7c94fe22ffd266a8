/*
 * End-to-end tests that play whole matches through Host: they tap and drag widgets under the UI
 * Root, hold the stick and step frames. The constructor clears the data folder and reloads
 * preferences, Start boots the host and seeds Unity's random numbers and the game's, ToLobby goes
 * through the menus, and StartMatch or StartManiacWithSkills press start. Tests then reach into
 * GameLogic, Level and ActionManager to set up a situation, such as a held bot or a stunned
 * maniac, and check both the game state and the texts of labels. Dispose sets back the two
 * inspector values that some tests change.
 */
using System;
using System.IO;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Controller.AI;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.UI.Map.Abilities;
using UnityEngine;
using Xunit;

// The match through the host's map: the lobby, a match as a survivor and as the maniac with
// four bots, and the ends of a match with their rewards.
public class MatchTests : IDisposable
{
    /// <summary>
    /// The constructor deletes this folder, and xUnit builds a new instance for each test, so each
    /// test starts with no saved data.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "match-tests");

    public MatchTests()
    {
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5092/");
        // Preferences are reloaded after the data path has been changed.
        PlayerPrefs.Reload();
    }

    /// <summary>
    /// Runs after each test and sets isReleaseVersion to false and deathTime to 60, undoing the
    /// tests that change them.
    /// </summary>
    public void Dispose()
    {
        Scene.Inspector["ActionManager.isReleaseVersion"] = false;
        Scene.Inspector["LevelData.deathTime"] = 60f;
    }

    /// <summary>
    /// GameObject.Find returns null for a path that is not there, so a missing label fails at
    /// GetComponent.
    /// </summary>
    static string Text(string path) { return GameObject.Find("/UI Root/" + path).GetComponent<UILabel>().text; }

    /// <summary>
    /// Fails with the path in the message when Host.Tap reports that nothing was tapped.
    /// </summary>
    static void Tap(string path) { Assert.True(Host.Tap("/UI Root/" + path), path + " is not on screen"); }

    // A fresh start with the random numbers of the bots, the match and the paths seeded, so that
    // each run plays the same match.
    static void Start(System.Random random = null)
    {
        Host.Start();
        UnityEngine.Random.InitState(1);
        // A private System.Random field named random inside GameLogic.random is replaced by the
        // given generator, or by one seeded with 1.
        typeof(GameRandom).GetField("random", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GameLogic.random, random ?? new System.Random(1));
    }

    // Every roll of the match at its lowest.
    class LowRolls : System.Random { public override int Next(int maxValue) { return 0; } }

    static PlayerObject Me { get { return PlayerObject.ourPlayerObject; } }

    // From the main menu through character selection (these items dragged from the inventory into
    // the item slots) to the lobby.
    static void ToLobby(bool maniac, params string[] items)
    {
        Host.Wait(1f);
        // Items go into the inventory before character selection opens, so there are elements to
        // drag.
        foreach (var item in items) StoragePlayerDataOperations.AddInventoryItem(item, 1f);
        Tap(maniac ? "UIMainMenu/playManiacButton" : "UIMainMenu/playSurvivorButton");
        // Item i is dragged from inventory element i to item anchor i, so items fill the slots in
        // the order given, which TapItem relies on.
        for (int i = 0; i < items.Length; i++)
            Assert.True(Host.Drag("/UI Root/UICharacterSelection/Inventory/InventoryElement_" + i + "/objPrefabItemElement/Ico", "/UI Root/UICharacterSelection/Inventory/ItemAnchor_" + i));
        Tap("UICharacterSelection/btnStartGame");
        Host.Wait(0.5f);
    }

    static void StartMatch(bool maniac, params string[] items)
    {
        Start();
        ToLobby(maniac, items);
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(3f);
    }

    // Holds the stick toward the point until the player is that close (up on the stick is -y).
    static void WalkTo(Point target, float within)
    {
        // At most 600 frames; the loop stops as soon as the player is within reach.
        for (int i = 0; i < 600 && Me.state.position.value.Distance(target) > within; i++)
        {
            // For a target straight along +y, d is (0, 1) and the stick is held at (0, -1).
            var d = (target - Me.state.position.value).SetLength(1f);
            Host.Stick(d.x, -d.y);
            Host.Step();
        }
        // The stick is released and 0.3 s passes before the caller goes on.
        Host.Stick(0f, 0f);
        Host.Wait(0.3f);
    }

    // The maniac bot held still, as a grenade's flash does, so that it interrupts no survivor's work.
    static void StunManiac()
    {
        // A 300 s StunEffect on the maniac; Single throws unless there is exactly one maniac.
        GameCore.Common.Game.Effects.EffectProcessor.ApplyEffect(GameLogic.maniacs.Single(), new GameCore.Common.Game.Effects.StunEffect(), 300f);
    }

    // The ability's button over its target, as show lists it ("UIAbilityButton#n").
    static void TapAbility(string id)
    {
        // Buttons are taken in child order, and only an active button with this ability id counts;
        // its index n gives the name, the first plain and later ones with #n.
        var buttons = GameObject.Find("/UI Root/UIMap/anchor").GetComponentsInChildren<UIAbilityButton>().ToList();
        int n = buttons.FindIndex(b => b.ability.ability.id == id && b.button.gameObject.activeInHierarchy);
        Assert.True(n >= 0, id + " is not on screen");
        Tap("UIMap/anchor/UIAbilityButton" + (n == 0 ? "" : "#" + n) + "/container/button");
    }

    // A maniac's match with the skills Destruct, Madness (chainsaw) and FavoriteCleaver (knife).
    static void StartManiacWithSkills()
    {
        Start();
        // Character 100 is raised to level 15 and given skill slots 0, 6 and 7, each at level 1,
        // before the lobby is entered.
        var data = StoragePlayerData.inst.dictionaryCharacters[100];
        data.level = 15;
        data.skillSlots = new[] { 0, 6, 7 };
        data.skillLevels[0] = data.skillLevels[6] = data.skillLevels[7] = 1;
        ToLobby(true);
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(3f);
    }

    // A bot stopped where it stands; another survivor, held, in that state.
    static PlayerObject Hold(PlayerObject player)
    {
        // The bot's AIController is switched off, and a zero move stops it.
        Level.instance.characters[player].GetComponent<AIController>().enabled = false;
        ActionManager.Do(player, ActionManager.PlayerAction.Move, new Point(0f, 0f));
        return player;
    }

    static PlayerObject Other(PlayerState state)
    {
        // The first survivor that is not the local player.
        var other = Hold(GameLogic.survivors.First(s => s != Me));
        ActionManager.Do(other, ActionManager.PlayerAction.SetState, state);
        return other;
    }

    // Runs the game until done, for at most that long.
    static void WaitFor(Func<bool> done, float seconds)
    {
        // Up to seconds / Host.Frame frames, cut to a whole number, stopping early once done
        // holds; done must hold at the end.
        for (int i = (int)(seconds / Host.Frame); i > 0 && !done(); i--) Host.Step();
        Assert.True(done());
    }

    static void TapItem(int slot) { Tap("UIMap/Items/slots" + slot + "/UIItemButton/button"); }

    [Fact]
    public void TestLobbyFillsAtOnceSetsBotsAndStartsTheMatch()
    {
        Start();
        ToLobby(false);
        // The queue counter shows the lobby full as soon as it opens, and the maniac bot's level
        // popup starts at 1.
        Assert.Equal("Игроков в очереди: 5 из 5", Text("UILobbyAITest/labelCounter"));
        Assert.Equal("1", Text("UILobbyAITest/playerManiak/AI/levelPopup/Label"));

        // One tap raises the bot to level 2, as asserted below; the role picked by the tap is read
        // back from the popup's label.
        Tap("UILobbyAITest/playerManiak/AI/levelPopup");
        Tap("UILobbyAITest/playerManiak/AI/rolePopup");
        string role = Text("UILobbyAITest/playerManiak/AI/rolePopup/Label");
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(1f);

        // Five players, four of them bots, with one maniac carrying an AIController.
        Assert.Equal(StateMachine.GameState.Game, StateMachine.State);
        Assert.Equal(5, GameLogic.players.Count);
        var maniac = GameLogic.maniacs.Single();
        Assert.Equal(2, maniac.state.aiLevel);
        Assert.Equal(role, maniac.state.aiRole.ToString());
        Assert.NotNull(Level.instance.characters[maniac].GetComponent<AIController>());
        Assert.Equal(4, GameLogic.players.Count(p => p.state.ai));
    }

    [Fact]
    public void TestLobbyBackReturnsToCharacterSelection()
    {
        Start();
        ToLobby(true);
        Tap("UILobbyAITest/BtnBack");
        Assert.Equal(StateMachine.GameState.CharacterSelection, StateMachine.State);
    }

    [Fact]
    public void ReleaseLobbyJoinsPlayersOnTimersAndTheCountdownStarts()
    {
        // In release mode the lobby has no back button. Within 40 s it fills on its timers and
        // starts the match, with the local player as maniac.
        Scene.Inspector["ActionManager.isReleaseVersion"] = true;
        Start();
        ToLobby(true);
        Assert.Equal(StateMachine.GameState.Lobby, StateMachine.State);
        Assert.Null(GameObject.Find("/UI Root/UILobby/BtnBack"));

        Host.Wait(40f);

        Assert.Equal(StateMachine.GameState.Game, StateMachine.State);
        Assert.Equal(Role.Maniac, Me.state.role);
    }

    [Fact]
    public void SurvivorMovesRepairsUnlocksAChestAndCollectsItsDrop()
    {
        StartMatch(false);
        // The maniac is stunned so that no attack breaks off the repair or the unlock.
        StunManiac();
        // At the start four generators remain to repair, and the HUD shows three item buttons.
        Assert.Equal("4", Text("UIMap/generators/generatorCounter"));
        Assert.Equal(3, GameObject.Find("/UI Root/UIMap/Items").GetComponentsInChildren<UIItemButton>().Length);

        var generator = GameLogic.generators.OrderBy(g => g.Distance(Me)).First();
        WalkTo(generator.GetPosition(), 1.5f);
        TapAbility("Repair");
        Host.Wait(2f);
        Assert.True(generator.repairProgress.value > 0f);

        var chest = GameLogic.chests.Where(c => !c.opened).OrderBy(c => c.Distance(Me)).First();
        WalkTo(chest.GetPosition(), 1.5f);
        // Gold is read before unlocking and compared after the drop is collected; a drop without
        // gold also passes.
        int gold = StoragePlayerData.inst.gold;
        TapAbility("Unlock");
        // Up to 300 frames for the unlock to finish.
        for (int i = 0; i < 300 && !chest.opened; i++) Host.Step();
        Assert.True(chest.opened);
        Host.Wait(1f);
        var drop = GameLogic.drops.OrderBy(d => d.Distance(Me)).First();
        WalkTo(drop.GetPosition(), 0.5f);
        Host.Wait(1f);
        Assert.True(drop.collected);
        Assert.True(StoragePlayerData.inst.gold > gold || drop.goldCount == 0);
    }

    [Fact]
    public void SurvivorOpensTheGateOncePoweredEscapesAndLevelsUp()
    {
        Start();
        // Character 0 starts with 450 experience, and the escape reward must take it to level 2.
        StoragePlayerData.inst.dictionaryCharacters[0].exp = 450;
        ToLobby(false);
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(3f);
        StunManiac();
        // The force-finish button must power the gate at once, with no generator repaired.
        Tap("UIMap/btnFinishForce");
        Host.Wait(0.5f);
        Assert.True(GameLogic.powerOn.value);

        var gate = GameLogic.gates.Single();
        WalkTo(gate.GetPosition(), 2f);
        TapAbility("OpenDoor");
        Host.Wait(11f);
        Assert.True(gate.opened.value);
        WalkTo(GameLogic.exits.Single().GetPosition(), 1f);
        Host.Wait(3f);

        Assert.Equal("Вы спаслись!", Text("UIRewards/labelTitle"));
        // An escape must pay a reward of at least 300.
        int reward = int.Parse(Text("UIRewards/labelReward"));
        Assert.True(reward >= 300);
        Tap("UIRewards/btnClose");
        Assert.True(GameObject.Find("/UI Root/UILevelUp") != null);
        Assert.Equal("2", Text("UILevelUp/characterSurvival/level/labelLevelNum"));
        Assert.Equal(StateMachine.GameState.CharacterSelection, StateMachine.State);
        var saved = StoragePlayerData.inst.dictionaryCharacters[0];
        Assert.Equal(2, saved.level);
        // After a fresh Start the saved level is still 2.
        Start();
        Assert.Equal(2, StoragePlayerData.inst.dictionaryCharacters[0].level);
    }

    // The survivor's heart on the HUD beats fastest at full fear (a beat of 0.25 s up to 1.3 times).
    [Fact]
    public void AtFullFearTheHeartBeatsFastest()
    {
        StartMatch(false);
        var heart = GameCore.UI.Map.UIMapBottomLine.inst.sprSurvivalHeartbit.transform;
        float most = 0f;
        // Fear is held at 1 for 30 frames; the first 20 are skipped and the largest heart scale
        // among the last 10 must be above 1.2.
        for (int i = 0; i < 30; i++)
        {
            Me.state.fear.value = 1f;
            Host.Step();
            if (i >= 20) most = Mathf.Max(most, heart.localScale.x);
        }
        Assert.True(most > 1.2f);
    }

    [Fact]
    public void LocalSurvivorDiesOnTheGallowsAndLoses()
    {
        // A deathTime of 2 s lets the hanged survivor die within the 6 s wait.
        Scene.Inspector["LevelData.deathTime"] = 2f;
        StartMatch(false);
        ActionManager.Do(Me, ActionManager.PlayerAction.SetState, PlayerState.Hanged);
        Host.Wait(6f);

        Assert.Equal("Вас убили", Text("UIRewards/labelTitle"));
        Assert.Equal("Далее", Text("UIRewards/btnClose/Label"));
        // The main menu's heart energy label reads 4 after the loss.
        Assert.Equal("4", Text("UIMainMenu/labelHeartEnergy"));
    }

    [Fact]
    public void ManiacWinsWhenEverySurvivorDies()
    {
        Scene.Inspector["LevelData.deathTime"] = 2f;
        StartMatch(true);
        // Every survivor is hanged at once; with deathTime 2 all die within 6 s, and the maniac
        // ends with rank points above 0.
        foreach (var s in GameLogic.survivors) ActionManager.Do(s, ActionManager.PlayerAction.SetState, PlayerState.Hanged);
        Host.Wait(6f);

        Assert.Equal("Вы убили всех!", Text("UIRewards/labelTitle"));
        Assert.True(StoragePlayerData.inst.dictionaryCharacters[100].rankPoints > 0);
    }

    [Fact]
    public void ManiacBreaksADoorAndItsSkillsShowButtons()
    {
        StartManiacWithSkills();
        // Of the three skills, only the knife and the chainsaw have buttons with an ability.
        var skills = GameObject.Find("/UI Root/UIMap/Skills").GetComponentsInChildren<UISkillButton>();
        Assert.Equal(new[] { "ThrowKnife", "Chainsaw" }, skills.Where(b => b.ability != null).Select(b => b.ability.ability.id));

        var door = GameLogic.doors.OrderBy(d => d.Distance(Me)).First();
        WalkTo(door.GetPosition(), 1.5f);
        TapAbility("BreakDoor");
        Host.Wait(3f);
        Assert.True(door.hp.value < 1f);
    }

    [Fact]
    public void SurvivorHealsAWoundedSurvivorAndFreesAHangedOne()
    {
        StartMatch(false);
        StunManiac();
        // A held survivor is set to wounded; the local survivor heals it to normal within 20 s,
        // then frees it from the gallows, which leaves it wounded.
        var other = Other(PlayerState.Wounded);
        WalkTo(other.GetPosition(), 1.5f);
        TapAbility("Heal");
        WaitFor(() => other.CheckState(PlayerState.Normal), 20f);
        ActionManager.Do(other, ActionManager.PlayerAction.SetState, PlayerState.Hanged);
        Host.Wait(0.5f);
        TapAbility("Free");
        WaitFor(() => other.CheckState(PlayerState.Wounded), 10f);
    }

    [Fact]
    public void ManiacHitsASurvivorDownAndCarriesItToTheGallows()
    {
        StartMatch(true);
        var other = Other(PlayerState.Normal);
        var states = new System.Collections.Generic.List<PlayerState>();
        // Records each state change of the held survivor. No attack is tapped, yet walking up must
        // leave it stunned within 5 s, through adrenaline and wounded in that order.
        other.state.state.ListenUpdates(states.Add);
        WalkTo(other.GetPosition(), 1.5f);
        WaitFor(() => other.CheckState(PlayerState.Stunned), 5f);
        Host.Wait(0.5f);
        // Teleport must bring the stunned survivor to hanged within 6 s.
        TapAbility("Teleport");
        WaitFor(() => other.CheckState(PlayerState.Hanged), 6f);
        Assert.Equal(new[] { PlayerState.Adrenaline, PlayerState.Wounded, PlayerState.Stunned, PlayerState.Hanged }, states);
    }

    [Fact]
    public void ManiacThrowsAKnifeAndHitsWithTheChainsaw()
    {
        StartManiacWithSkills();
        var other = Other(PlayerState.Normal);
        // The knife's autocast off while walking up (a move cancels a throw), then on; its roll made sure.
        Tap("UIMap/Skills/slots0/UISkillButton/button");
        WalkTo(other.GetPosition(), 8f);
        Assert.False(other.HasEffect<PoisonKnifeEffect>());
        Me.GetAbility<GameCore.Common.Game.Abilities.ThrowKnife>().chance = 1f;
        Tap("UIMap/Skills/slots0/UISkillButton/button");
        Host.Wait(2f);
        Assert.True(other.HasEffect<PoisonKnifeEffect>());
        // The chainsaw slot's tap must give the maniac a ChainsawEffect within 1.5 s, and walking
        // up must then stun the survivor within 2 s.
        Tap("UIMap/Skills/slots1/UISkillButton/button");
        Host.Wait(1.5f);
        Assert.True(Me.HasEffect<ChainsawEffect>());
        WalkTo(other.GetPosition(), 1.5f);
        WaitFor(() => other.CheckState(PlayerState.Stunned), 2f);
    }

    [Fact]
    public void ManiacBreaksAPartlyRepairedGeneratorAndDestroysARepairedOne()
    {
        StartManiacWithSkills();
        var near = GameLogic.generators.OrderBy(g => g.Distance(Me)).ToList();
        // The nearest generator is set to half and the next to full: the counter drops from 4 to 3
        // for the repaired one and goes back to 4 once DestroyGenerator undoes it.
        near[0].repairProgress.value = 0.5f;
        near[1].repairProgress.value = 1f;
        Host.Wait(0.5f);
        Assert.Equal("3", Text("UIMap/generators/generatorCounter"));
        WalkTo(near[0].GetPosition(), 1.5f);
        TapAbility("BreakGenerator");
        WaitFor(() => near[0].repairProgress.value <= 0f, 5f);
        WalkTo(near[1].GetPosition(), 1.5f);
        TapAbility("DestroyGenerator");
        WaitFor(() => !near[1].repaired.value, 12f);
        Assert.Equal("4", Text("UIMap/generators/generatorCounter"));
    }

    [Fact]
    public void SurvivorReadsAMapThrowsAGrenadeAndDrinksAnEnergyDrink()
    {
        StartMatch(false, "Map1", "Grenade1", "EnergyDrink1");
        // Another survivor viewed: the map's camera distance is ours, so the camera stays.
        Tap("UIMap/btnSwitch");
        var camera = Level.instance.cameraController.dynamicCamera.transform;
        float height = camera.localPosition.y;
        // The slots follow the order given at start: 0 map, 1 grenade, 2 energy drink.
        TapItem(0);
        Assert.True(Me.HasEffect<MapEffect>());
        Host.Wait(0.6f);
        Assert.Equal(height, camera.localPosition.y);
        var maniac = Hold(GameLogic.maniacs.Single());
        // The grenade thrown from within 6 units must stun the held maniac.
        WalkTo(maniac.GetPosition(), 6f);
        TapItem(1);
        Host.Wait(1f);
        Assert.True(maniac.HasEffect<StunEffect>());
        TapItem(2);
        Host.Wait(1f);
        Assert.True(Me.HasEffect<EnergyDrinkEffect>());
        // The map stays in slot 0 while the grenade and the drink are used up.
        Assert.Equal(new[] { "Map1", null, null }, Me.slots.Select(s => s.value == null ? null : s.value.item.id));
    }

    [Fact]
    public void AHudItemIsDroppedOnlyByADragAfterALongPress()
    {
        StartMatch(false, "Map1");
        StunManiac();
        const string button = "UI Root/UIMap/Items/slots0/UIItemButton/button";
        // A drag with no hold keeps the item, while the same drag after a 0.5 s hold drops it,
        // leaving one drop.
        Host.Run("drag " + button + " 0 150");
        Assert.NotNull(Me.slots[0].value);
        Host.Run("hold " + button + " 0.5");
        Host.Run("drag " + button + " 0 150");
        Assert.Null(Me.slots[0].value);
        Assert.Single(GameLogic.drops);
        // The survivor standing by it does not pick it up again; its go-to button does.
        Host.Wait(1f);
        Assert.Null(Me.slots[0].value);
        Assert.Contains("ObjectMoveToButton(Clone) [tap]", Host.Show());
        Tap("UIMap/anchor/ObjectMoveToButton(Clone)");
        Host.Wait(1.5f);
        Assert.NotNull(Me.slots[0].value);
    }

    [Fact]
    public void SurvivorRepairsWithAToolBoxAndHealsWithAFirstAid()
    {
        StartMatch(false, "ToolBox1", "FirstAid1");
        StunManiac();
        WalkTo(GameLogic.generators.OrderBy(g => g.Distance(Me)).First().GetPosition(), 1.5f);
        TapAbility("Repair");
        // The ToolBox tapped during a repair must give a DurationEffect and use up part of its
        // amount.
        TapItem(0);
        Host.Wait(3f);
        Assert.True(Me.HasEffect<DurationEffect>());
        Assert.True(Me.slots[0].value.amount.value < 1f);
        ActionManager.Do(Me, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
        Host.Wait(0.5f);
        // HealSelf must bring the local survivor back to normal within 20 s and use up the
        // FirstAid in slot 1.
        TapAbility("HealSelf");
        WaitFor(() => Me.CheckState(PlayerState.Normal), 20f);
        Assert.Null(Me.slots[1].value);
    }

    [Fact]
    public void ExitButtonLeavesWithoutRewardsWhileTheBotsStillRunAndNothingThrows()
    {
        StartMatch(false);
        Tap("UIMap/btnExit");
        Host.Wait(1f);
        // No engine exception may occur while the bots keep running after the exit.
        Assert.Empty(EngineHost.Exceptions);

        Assert.Equal(StateMachine.GameState.MainMenu, StateMachine.State);
        // Leaving shows no rewards screen, and the heart energy label reads 4.
        Assert.Null(GameObject.Find("/UI Root/UIRewards"));
        Assert.Equal("4", Text("UIMainMenu/labelHeartEnergy"));
    }

    [Fact]
    public void WithPlayerAIABotPlaysTheLocalSurvivor()
    {
        Start();
        Host.Wait(1f);
        Tap("UIMainMenu/settingsButton");
        // The control-by-AI setting is switched on, then Escape is pressed before going to the
        // lobby.
        Tap("UISettings/btnControlPlayerAI");
        Host.Key(KeyCode.Escape);
        ToLobby(false);
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(3f);
        // The local character gets an AIController and must move within 5 s with no stick input.
        Assert.NotNull(Level.instance.characterController.GetComponent<AIController>());
        var start = Me.state.position.value;
        Host.Wait(5f);
        Assert.NotEqual(start, Me.state.position.value);
    }

    [Fact]
    public void ManiacHangsThreeSurvivorsEachOnAGallowsOfItsOwn()
    {
        StartMatch(true);
        // The scene positions of all Gallows spawn points.
        var gallows = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Where(sp => sp.type == SpawnType.Gallows).Select(sp => sp.position).ToList();
        // Three survivors are held, stunned and carried one after another.
        foreach (var other in GameLogic.survivors.Take(3).Select(Hold).ToList())
        {
            ActionManager.Do(other, ActionManager.PlayerAction.SetState, PlayerState.Stunned);
            WalkTo(other.GetPosition(), 1.5f);
            TapAbility("Teleport");
            WaitFor(() => other.CheckState(PlayerState.Hanged), 6f);
        }
        Host.Wait(0.5f);
        var hanged = GameLogic.survivors.Where(s => s.CheckState(PlayerState.Hanged)).Select(s => s.GetPosition()).ToList();
        // The three hanged positions must be distinct and each must be a gallows position, so no
        // two survivors share a gallows.
        Assert.Equal(3, hanged.Distinct().Count(gallows.Contains));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ABotTakesOnlyAnActionWhoseCheckHolds()
    {
        // Lowest rolls put Explore and Idle below zero, the priority a failed check used to keep.
        Start(new LowRolls());
        ToLobby(false);
        Tap("UILobbyAITest/BtnStart");
        var ai = Level.instance.characters[GameLogic.maniacs.Single()].GetComponent<AIController>();
        var last = ai.currentAction;
        // For 90 frames, whenever the maniac bot switches to an action that is not null, that
        // action's Check must hold, with the action named in the failure message.
        for (int i = 0; i < 90; i++, Host.Step())
            if (ai.currentAction != last && (last = ai.currentAction) != null) Assert.True(last.Check(), last.Action);
    }

    [Fact]
    public void AMatchLeftByTheExitButtonLeavesNoRewardCountersToTheNext()
    {
        StartMatch(true);
        var other = Other(PlayerState.Normal);
        WalkTo(other.GetPosition(), 1.5f);
        // Once a hit has been counted the match is left by the exit; in the next match the hit
        // counter must read 0.
        WaitFor(() => RewardsController.maniakHitCount > 0, 5f);
        Tap("UIMap/btnExit");
        Host.Wait(1f);
        ToLobby(true);
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(1f);
        Assert.Equal(0, RewardsController.maniakHitCount);
    }

    [Fact]
    public void TheTestLobbysBotPopupsSetTheBotOfTheirSlotInEachLobby()
    {
        Start();
        ToLobby(true);
        // Each lobby shuffles its slots: by the third, slots hold other bots than in the first.
        for (int round = 0; round < 2; round++)
        {
            // Going back and starting twice brings up the third lobby.
            Tap("UILobbyAITest/BtnBack");
            Tap("UICharacterSelection/btnStartGame");
            Host.Wait(0.5f);
        }
        // Slot i's level popup is tapped i times, so the four slots get 0 to 3 taps.
        for (int i = 0; i < 4; i++)
            for (int n = 0; n < i; n++) Tap("UILobbyAITest/playerSurvivals" + i + "/AI/levelPopup");
        // Each slot's bot name is mapped to its level label, and the started match must give each
        // named survivor that level.
        var levels = Enumerable.Range(0, 4).ToDictionary(i => Text("UILobbyAITest/playerSurvivals" + i + "/labelPlayerName"),
            i => int.Parse(Text("UILobbyAITest/playerSurvivals" + i + "/AI/levelPopup/Label")));
        Tap("UILobbyAITest/BtnStart");
        Host.Wait(1f);
        Assert.Equal(levels, GameLogic.survivors.ToDictionary(s => s.state.username, s => s.state.aiLevel));
    }
}
