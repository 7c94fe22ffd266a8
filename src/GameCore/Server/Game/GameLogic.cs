/*
 * Runs one match on the server from static state. Init loads the level's spawn points and
 * character data, and must run first. Start builds the players and map objects and wires reactive
 * counters that end the match or turn the power on. It then starts two repeating coroutines: a
 * 0.15 s game tick and a 1 s fear update. Input methods route player and game actions into
 * abilities, items, drops and damage, and results leave through ActionManager.GameOutput. Reset
 * clears the per-match lists, stops the timer and coroutines, and drops the subscriptions
 * collected in tails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Skills;
using GameCore.Data.MapObjects;
using GameCore.Data;
using GameCore.Tools;
using GameCore.Server.Game.Actions;
using UnityEngine;

namespace GameCore.Server.Game
{
    public class GameLogic
    {
        /// <summary>
        /// Number of chest spawn points handed to the spread placement when chests are created in
        /// Start.
        /// </summary>
        public static int chestsCount = 5;

        /// <summary>
        /// Chest contents come from one roll r in [0,1]: r &lt;= 0.2 gives gold, r &lt;= 0.3 gives
        /// a heart, anything higher gives an item. For example, r = 0.25 yields a heart.
        /// </summary>
        public const float chanceToDropGold = 0.2f;
        public const float chanceToDropHeart = 0.1f;
        public const int minDropGold = 5;
        public const int maxDropGold = 30;

        /// <summary>
        /// Both values are seconds that DropUpdate counts down by 0.15 per tick. 20 s therefore
        /// runs out after about 134 ticks.
        /// </summary>
        private const float dropAppearTime = 0.3f;
        private const float dropRemoveTime = 20f;

        /// <summary>
        /// Set by Init. Update calls its steps.CheckVisibility on every tick.
        /// </summary>
        public static LevelData levelData;
        public static SpawnPoint maniacSpawn;

        /// <summary>
        /// Holds every player of either role, while survivors and maniacs split them by role. Reset
        /// clears all of these lists, but it does not clear spawnPoints.
        /// </summary>
        public static List<PlayerObject> players = new List<PlayerObject>();
        public static List<PlayerObject> survivors = new List<PlayerObject>();
        public static List<PlayerObject> maniacs = new List<PlayerObject>();
        /// <summary>
        /// Holds every generator, chest, door, gate and exit, and those also sit in their typed
        /// lists. UpdateVisibility walks this list for each player.
        /// </summary>
        public static List<MapObject> objects = new List<MapObject>();
        public static List<Generator> generators = new List<Generator>();
        public static List<Chest> chests = new List<Chest>();
        public static List<Door> doors = new List<Door>();
        public static List<Gate> gates = new List<Gate>();
        public static List<Exit> exits = new List<Exit>();
        public static List<DropObject> drops = new List<DropObject>();

        /// <summary>
        /// Collected from the scene in Init. A point's ignore flag marks it as taken by a spawned
        /// player, and Start clears those flags.
        /// </summary>
        private static List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        public static GameRandom random = new GameRandom();
        public static GameTimer gameTimer;
        /// <summary>
        /// Every coroutine started through AddCoroutine is recorded here so that Reset can stop it.
        /// </summary>
        private static List<Coroutine> pendingCoroutines = new List<Coroutine>();

        /// <summary>
        /// These counters move by +1 or -1 from survivor state listeners. Once dead or escaped
        /// reaches the survivor count, Quit is called.
        /// </summary>
        public static Cell<int> woundedSurvivors   = new Cell<int>();
        public static Cell<int> deadSurvivors      = new Cell<int>();
        public static Cell<int> escapedSurvivors   = new Cell<int>();

        /// <summary>
        /// While the power is off, generatorsLeft = survivors.Count - generatorsRepaired. With 4
        /// survivors, 5 generators are spawned and 4 must be repaired before powerOn turns true.
        /// </summary>
        public static Cell<int> generatorsRepaired = new Cell<int>();
        public static Cell<int> generatorsLeft     = new Cell<int>();
        public static Cell<bool> powerOn           = new Cell<bool>();
        /// <summary>
        /// Collects the subscriptions made in Start and in InitSurvivor, and Reset disposes them.
        /// </summary>
        static ConnectionCollector tails           = new ConnectionCollector();

        /// <summary>
        /// Time of the last Quit call that was allowed through. Quit uses it to ignore repeats
        /// within 0.25 s.
        /// </summary>
        public static float lastQuitAction = 0f;

        /// <summary>
        /// Acts only on AI survivors. With isDamaged they are set to Wounded. Otherwise each one is
        /// stunned, has its heal calculation reset, is set to Hanged and is hung at a random
        /// gallows point that is not marked ignored.
        /// </summary>
        public static void KillAllBots(bool isDamaged)
        {
            for (int p = 0; p < players.Count; p++)
            {
                if (players[p].state.ai && players[p].state.role == Role.Survivor)
                {
                    if (isDamaged)
                    {
                        ActionManager.Do(players[p], ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                    }
                    else
                    {
                        ActionManager.Do(players[p], ActionManager.PlayerAction.SetState, PlayerState.Stunned);

                        players[p].ResetCalculationHeal();

                        ActionManager.Do(players[p], ActionManager.PlayerAction.SetState, PlayerState.Hanged);


                        SpawnPoint sp = GetRandomSpawnPoint(SpawnType.Gallows, true);
                        ActionManager.Do(players[p], ActionManager.PlayerAction.Hang, sp);
                    }
                }
            }
        }

        /// <summary>
        /// Must run before Start, because Start reads spawnPoints and CharactersStorage. Storage is
        /// initialised before it is loaded.
        /// </summary>
        public static void Init(LevelData level)
        {
            GameLogic.levelData = level;

            GameLogic.spawnPoints = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().ToList();
            gameTimer = new GameTimer();

            CharactersStorage.Init();
            CharactersStorage.Load();
        }

        /// <summary>
        /// The order matters. Players are created first so that survivors.Count is known when
        /// generators are counted and when generatorsLeft is derived.
        /// </summary>
        public static void Start(List<UserData> users)
        {
            // Releases spawn points reserved by ProcessSpawn in a previous match.
            spawnPoints.ForEach(sp => { sp.ignore = false; });
            maniacSpawn = GetRandomSpawnPoint(SpawnType.Maniac);

            woundedSurvivors  .value = 0;
            deadSurvivors     .value = 0;
            escapedSurvivors  .value = 0;

            // All users become players and spawn first. Skills and items are applied afterwards,
            // in a second pass over players.
            users .ForEach(InitPlayer              );
            players     .ForEach(InitPlayerSkillsAndItems);

            powerOn           .value = false;
            generatorsRepaired.value = 0;

            generatorsRepaired.Bind(val =>
            {
                if (!powerOn.value)
                {
                    generatorsLeft.value = survivors.Count - val;
                }
            }).AddTo (tails);

            // Generators are spread over one more point than there are survivors. Each generator's
            // repaired flag feeds generatorsRepaired, and its repair progress is forwarded to
            // clients as a Repair action.
            InitObjectsSpreaded(SpawnType.Generator, (SpawnPoint sp) =>
                {
                    Generator generator = new Generator();
                    generator.Init();
                    generator.spawnPoint = sp;

                    objects.Add(generator);
                    generators.Add(generator);

                    generator.repaired.ListenUpdates(GeneratorUpdate).AddTo(tails);

                    generator.repairProgress.ListenUpdates((float val) =>
                            {
                                ActionManager.Do (generator, ActionManager.PlayerAction.Repair, val);
                            }).AddTo(tails);
                }, survivors.Count + 1);

            // Each chest is filled by a single roll. Gold is a random amount between minDropGold
            // and maxDropGold.
            InitObjectsSpreaded(SpawnType.Chest, (sp) =>
                {
                    Chest chest   = new Chest ();
                    chest.spawnPoint = sp;

                    float r = UnityEngine.Random.value;
                    if (r <= chanceToDropGold)
                    {
                        chest.gold = NGUITools.RandomRange(minDropGold, maxDropGold);
                    }
                    else if (r <= chanceToDropGold + chanceToDropHeart)
                    {
                        chest.heart = 1;
                    }
                    else
                    {
                        chest.item = ItemFactory.CreateItem(CharactersStorage.GetRandomItem());
                    }

                    objects.Add(chest);
                    chests .Add(chest);

                    // Empty chests ignore progress. Otherwise progress is forwarded as an Unlock
                    // action, and the contents are dropped at the chest's spawn point only once
                    // the chest reports opened.
                    chest.unlockProgress.ListenUpdates((float val) =>
                        {
                            if (chest.item == null && chest.gold == 0 && chest.heart == 0)
                            {
                                return;
                            }

                            ActionManager.Do (chest, ActionManager.PlayerAction.Unlock, val);

                            if (!chest.opened)
                            {
                                return;
                            }

                            if(chest.item != null)
                            {
                                DropItem(chest.item, chest.GetPosition(), chest.spawnPoint);
                            }
                            else
                            {
                                DropNotBaseItem(chest.gold, chest.heart, chest.GetPosition (), chest.spawnPoint);
                            }

                            // Clearing the contents keeps them from being dropped twice on later
                            // progress updates.
                            chest.item = null;
                            chest.gold = 0;
                            chest.heart = 0;
                        }).AddTo (tails);
                }, chestsCount);

            // An amount of 0 skips the hiding loop in InitObjects, so every door, gate and exit
            // spawn point gets an object.
            InitObjects(SpawnType.Door, (sp) =>
                {
                    Door door = new Door ();
                    door.spawnPoint = sp;

                    objects.Add(door);
                    doors  .Add(door);

                }, 0);

            InitObjects(SpawnType.Gate, (sp) =>
                {
                    Gate gate = new Gate ();
                    gate.Init ();
                    gate.spawnPoint = sp;
                    objects  .Add(gate);
                    gates    .Add(gate);
                }, 0);

            InitObjects(SpawnType.Exit, (sp) =>
                {
                    Exit exit = new Exit ();
                    exit.spawnPoint = sp;

                    objects.Add(exit);
                    exits  .Add(exit);
                }, 0);

            // Sent only after every object list is filled, so clients receive the complete object
            // set.
            ActionManager.GameOutput(ActionManager.GameAction.Start, objects);

            // Ends the match as a loss once every survivor is dead, or as a win once every
            // survivor has escaped.
            deadSurvivors   .Bind (val =>
            {
                if (val >= survivors.Count)
                {
                    Quit(false, false);
                }
            }).AddTo (tails);

            escapedSurvivors.Bind (val =>
            {
                if (val >= survivors.Count)
                {
                    Quit(false, true);
                }
            }).AddTo (tails);

            // When no generators are left, power is switched on. generatorsRepaired stops updating
            // generatorsLeft once power is on.
            generatorsLeft .Bind (val =>
            {
                if (val <= 0)
                {
                    powerOn.value = true;
                }
            }).AddTo (tails);


            // The timer and both loops start last, after all state they read has been built.
            gameTimer.Start();

            AddCoroutine(Update());
            AddCoroutine(UpdateFear());
        }
        /// <summary>
        /// Hides random points of the type until only amount remain, then runs init on the rest.
        /// For example, with 7 points and amount 5, two points get hidden = true. With amount 0, or
        /// with no more points than amount, all of them are used.
        /// </summary>
        private static void InitObjects(SpawnType type, Action<SpawnPoint> init, int amount = 0)
        {
            var targets = spawnPoints.Where(sp => sp.type == type).ToList ();
            while (amount > 0 && targets.Count > amount)
            {
                var sp = targets.Random ();
                sp.hidden = true;
                targets.Remove (sp);
            }

            targets.ForEach (init);
        }

        /// <summary>
        /// Leaves the choice of which points to use to Generator.InitObjectsSpreaded, then runs
        /// init on each point it returns.
        /// </summary>
        private static void InitObjectsSpreaded(SpawnType type, Action<SpawnPoint> init, int amount = 0)
        {
            var targets = spawnPoints.Where (sp => sp.type == type).ToList ();
            targets     = Generator.InitObjectsSpreaded(targets, amount);
            targets.ForEach (init);
        }

        /// <summary>
        /// The character id indexes both the player's saved character data and the shared character
        /// definitions. A role other than Survivor or Maniac lands in neither role list, but the
        /// player is still added and spawned.
        /// </summary>
        static void InitPlayer(UserData user)
        {
            int characterId = 0;

            PlayerData playerData = new PlayerData();
            playerData.username = user.username;
            playerData.ai       = user.ai;
            playerData.aiRole   = user.aiRole;
            playerData.aiLevel  = user.aiLevel;
            characterId         = user.characterId;
            playerData.character = StoragePlayerData.inst.dictionaryCharacters[characterId];

            PlayerObject player = new PlayerObject();
            player.state = playerData;
            player.data  = CharactersStorage.Characters[characterId];

            switch(user.role)
            {
                case Role.Survivor: InitSurvivor(player); break;
                case Role.Maniac:   InitManiac(player);   break;
            }

            players.Add(player);
            ProcessSpawn(player);
        }

        /// <summary>
        /// Gives a survivor the fixed survivor ability set and maxItemSlots empty item slots. It
        /// then hooks the survivor's dead, wounded and escaped flags to the shared counters, adding
        /// 1 on true and subtracting 1 on false.
        /// </summary>
        static void InitSurvivor(PlayerObject player)
        {
            survivors.Add(player);
            
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Heal")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Free")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Repair")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Unlock")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("OpenDoor")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Collect")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("HealSelf")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("FreeSelf")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Recover")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("ThrowGrenade")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("UseEnergyDrink")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("ShowMap")));

            for (int i = 0; i < StoragePlayerData.maxItemSlots; i++)
            {
                player.slots.Add(new Cell<BaseItem>());
            }

            player.state.isDead.ListenUpdates(val =>
                {
                    deadSurvivors.value += val ? 1 : -1;
                }).AddTo(tails);

            player.state.isWounded.ListenUpdates(val =>
                {
                    woundedSurvivors.value += val ? 1 : -1;
                }).AddTo(tails);

            player.state.isEscaped.ListenUpdates(val =>
                {
                    escapedSurvivors.value += val ? 1 : -1;
                }).AddTo(tails);
        }

        /// <summary>
        /// Adds the player to maniacs and gives the fixed maniac ability set. Maniacs get no item
        /// slots and no counter listeners.
        /// </summary>
        static void InitManiac(PlayerObject player)
        {
            maniacs.Add(player);

            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Hit")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("BreakGenerator")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("BreakDoor")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("DestroyGenerator")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("ThrowKnife")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("ShowMap")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Chainsaw")));
            AbilityProcessor.AddAbility(player, AbilityFactory.CreateAbility(CharactersStorage.GetAbility("Teleport")));
        }

        /// <summary>
        /// Only human players get saved skills and items. A negative skill slot value means an
        /// empty slot. Any other value indexes both the character's skill list and its skill
        /// levels.
        /// </summary>
        static void InitPlayerSkillsAndItems(PlayerObject player)
        {
            if (player.state.ai)
            {
                return;
            }

            player.state.character.skillSlots.ToList().ForEach((int skillSlot) =>
                {
                    if (skillSlot < 0)
                    {
                        return;
                    }

                    int id = CharactersStorage.Characters[player.state.character.id].skills[skillSlot].id;
                    int level = player.state.character.skillLevels[skillSlot];
                    SkillData data = CharactersStorage.Skills[id];

                    BaseSkill skill = SkillFactory.CreateSkill(data, level);
                    skill.Activate(player);

                    player.skills.Add(skill);
                });

            // Each saved item is rebuilt with its saved amount and given to the player. Its saved
            // slot is then set to null so it is not granted again, and SaveItemsToInventory writes
            // it back.
            for (int i = 0; i < player.state.character.itemSlots.Length; i++)
            {
                string item = player.state.character.itemSlots[i];
                if (item == null)
                {
                    continue;
                }

                ItemData data = CharactersStorage.Items[item];
                BaseItem baseItem = ItemFactory.CreateItem(data);
                baseItem.amount.value = player.state.character.itemSlotsUsefull[i];

                ItemProcessor.AddItem(player, baseItem);
                player.state.character.itemSlots[i] = null;
            }
        }

        /// <summary>
        /// Copies each slot's item id and amount back into the saved slot at the same index. Empty
        /// slots are skipped and keep whatever the saved slot already held, which is null for slots
        /// emptied by InitPlayerSkillsAndItems.
        /// </summary>
        public static void SaveItemsToInventory(PlayerObject player)
        {
            if (player.state.ai)
            {
                return;
            }

            for (int i = 0; i < player.slots.Count; i++)
            {
                if (player.slots[i] == null)
                    continue;

                if (player.slots[i].value == null)
                    continue;

                if (player.slots[i].value.amount == null)
                    continue;

                player.state.character.itemSlots[i] = player.slots[i].value.item.id;
                player.state.character.itemSlotsUsefull[i] = player.slots[i].value.amount.value;
            }
        }

        /// <summary>
        /// Only Quit is handled here, and it ends the match as forced and not won.
        /// </summary>
        public static void Input(ActionManager.GameAction action, params object[] parameters)
        {
            if (action == ActionManager.GameAction.Quit)
            {
                Quit(true, false);
            }
        }

        public static void Input(PlayerObject player, ActionManager.PlayerAction action, params object[] parameters)
        {
            switch(action)
            {
                case ActionManager.PlayerAction.UseItem:
                {
                    BaseItem item = (BaseItem)parameters[0];
                    item.Trigger ();
                }
                break;

                case ActionManager.PlayerAction.UseAbility:
                {
                    // At most one busy ability is cancelled before the requested one is analysed.
                    // The first parameter of Analyze is true here and false on the automatic tick
                    // in AnalyzeAbility.
                    BaseAbility toCancell = player.abilities.FirstOrDefault (val => val.busy);
                    if(toCancell != null)
                    {
                        toCancell.Cancel ();
                    }

                    BaseAbility ability = (BaseAbility)parameters[0];
                    ability.Analyze (true, true);
                }
                break;

                case ActionManager.PlayerAction.SetAbilityAutocast:
                {
                    BaseAbility ability = (BaseAbility)parameters[0];
                    ability.isActiveAutocast = !ability.isActiveAutocast;
                }
                break;

                // The item is cancelled and dropped at the player's position with no spawn point,
                // so a random direction is chosen. The item must be in one of the player's slots,
                // because First throws when none matches.
                case ActionManager.PlayerAction.DropItem :
                {
                    BaseItem item = (BaseItem)parameters[0];
                    item.Cancel ();
                    DropItem (item, player.GetPosition (), null);

                    Cell<BaseItem> slot = player.slots.First(val => val.value == item);
                    slot.value = null;
                }
                break;
            }
        }
        public static void Input(PlayerObject player, IMapObject target, ActionManager.PlayerAction action, params object[] parameters)
        {
            switch(action)
            {
                case ActionManager.PlayerAction.Damage:
                {
                    // Damage runs as a tracked coroutine so that Reset can stop it part way
                    // through.
                    AddCoroutine(DamageAction.Process(player, (PlayerObject)target, (bool)parameters[0]));
                }
                break;
            }
        }

        /// <summary>
        /// With a spawn point, the drop moves to that point's randomPoint. Otherwise random angles
        /// are tried, each giving a move of length 1.2, until the visibility raycast between the
        /// drop's position and its GetPosition succeeds.
        /// </summary>
        public static void DropItem(BaseItem item, Data.Point position, SpawnPoint sp = null)
        {
            DropObject drop = new DropObject();
            drop.position = position;
            if(sp != null)
            {
                drop.move = sp.randomPoint;
            }
            else
            {
                bool placed = false;
                while(!placed)
                {
                    int angle = random.GetRandomFromRange(360);
                    drop.move = Point.FromAngle (angle) * 1.2f;

                    if(GeomUtils.VisibilityRaycast(drop.position, drop.GetPosition(), -1f))
                    {
                        placed = true;
                    }
                }
            }
            
            drop.item = item;

            // The drop's appear and removal countdowns start here and are advanced by DropUpdate
            // on each tick.
            drop.appear = dropAppearTime;
            drop.removeByTimer = dropRemoveTime;

            drops.Add(drop);
            ActionManager.GameOutput(ActionManager.GameAction.Drop, drop);
        }
        /// <summary>
        /// Places the drop the same way as DropItem, but carries gold and heart counts instead of
        /// an item.
        /// </summary>
        public static void DropNotBaseItem(int gold, int heart, Data.Point position, SpawnPoint sp = null)
        {
            DropObject drop = new DropObject();
            drop.position = position;
            if(sp != null)
            {
                drop.move = sp.randomPoint;
            }
            else
            {
                bool placed = false;
                while(!placed)
                {
                    int angle = random.GetRandomFromRange(360);
                    drop.move = Point.FromAngle (angle) * 1.2f;

                    if(GeomUtils.VisibilityRaycast(drop.position, drop.GetPosition(), -1f))
                    {
                        placed = true;
                    }
                }
            }

            drop.item       = null;
            drop.goldCount  = gold;
            drop.heartCount = heart;

            drop.appear = dropAppearTime;
            drop.removeByTimer = dropRemoveTime;

            drops.Add(drop);
            ActionManager.GameOutput(ActionManager.GameAction.Drop, drop);
        }

        /// <summary>
        /// Game tick every 0.15 s. It checks step visibility, then auto actions for each player,
        /// then visibility, then drops, generators and heal-save updates, in that order. It runs
        /// until Reset stops it.
        /// </summary>
        private static IEnumerator Update()
        {
            float timeStep = 0.150F;
            while(true)
            {
                // visibility for all
                levelData.steps.CheckVisibility (); 
                players.ForEach (val => { CheckPlayerAutoActions (val, timeStep); });
                players.ForEach (UpdateVisibility                                );
                drops.ForEach   (val => { DropUpdate (val, timeStep            ); });
                generators.ForEach(val => { val.GeneratorUpdate (timeStep      ); });
                players.ForEach (val => { val.PlayerHealSaveUpdate(); });
   
                yield return new WaitForSeconds(timeStep);
            }

        }
        /// <summary>
        /// Once a second, one multi-target path runs from each maniac to all survivors. Each
        /// survivor's fear is set to 1 - clamp(length / 50, 0, 1): a path of 20 gives 0.6, and one
        /// of 50 or more gives 0.
        /// </summary>
        private static IEnumerator UpdateFear()
        {
            while(true)
            {
                maniacs.ForEach (maniac =>
                {
                    // A* path
                    Vector3[] from = survivors.Select (surv => surv.GetPosition().HeightRaycast()).ToArray();
                    // The path callbacks are built from survivors in the same order as the target
                    // points, so each result maps back to its survivor.
                    Pathfinding.OnPathDelegate[] to = survivors.Select (surv => 
                        new Pathfinding.OnPathDelegate((p) =>
                    {
                        surv.state.fear.value = 1f - Mathf.Clamp((p.GetTotalLength() / 50f), 0, 1);
                    })).ToArray();

                    Pathfinding.MultiTargetPath path = Pathfinding.MultiTargetPath.Construct(maniac.GetPosition().HeightRaycast(), from, to);
                    AstarPath.StartPath(path, false);
                });
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Match counters and spawn point flags are not touched here, because Start resets them.
        /// </summary>
        public static void Reset()
        {
            players     .Clear();
            survivors   .Clear();
            maniacs     .Clear();
            objects     .Clear();
            generators  .Clear();
            doors       .Clear();
            chests      .Clear();
            gates       .Clear();
            exits       .Clear();
            drops       .Clear();

            gameTimer.Stop();
            gameTimer.Reset();

            tails.Dispose();
            ClearPendingCoroutines();
        }

        /// <summary>
        /// Ignored during game finalization, and ignored within 0.25 s of the last allowed call. If
        /// the dead and escaped counters both trigger in the same moment, only the first call emits
        /// End. lastQuitAction moves only when a call is allowed through.
        /// </summary>
        public static void Quit(bool force, bool win)
        {
            if (Level.gameFinalization)
            {
                return;
            }

            if ((Time.realtimeSinceStartup - lastQuitAction) < 0.25f)
            {
                return;
            }

            lastQuitAction = Time.realtimeSinceStartup;

            ActionManager.GameOutput(ActionManager.GameAction.End, force, win);
        }

        /// <summary>
        /// Called with each change of a generator's repaired flag: true adds one, false removes
        /// one.
        /// </summary>
        private static void GeneratorUpdate(bool value)
        {
            generatorsRepaired.value += value ? 1 : -1;
        }
        /// <summary>
        /// appear keeps counting down past zero. The removal countdown runs only while it is
        /// positive, so DropDisappeared is emitted once, on the tick it reaches zero. The drop
        /// itself stays in drops.
        /// </summary>
        private static void DropUpdate(DropObject target, float timeStep)
        {
            target.appear -= timeStep;
            if(target.removeByTimer > 0f)
            {
                target.removeByTimer -= timeStep;
                if(target.removeByTimer <= 0f)
                {
                    ActionManager.GameOutput(ActionManager.GameAction.DropDisappeared, target);
                }
            }
        }

        /// <summary>
        /// Players are skipped until ProcessSpawn marks them ready. Abilities are analysed after
        /// the role-specific step.
        /// </summary>
        private static void CheckPlayerAutoActions(PlayerObject player, float timeStep)
        {
            if(!player.ready)
            {
                return;
            }

            switch(player.state.role)
            {
                case Role.Survivor: CheckSurvivorActions(player, timeStep); break;
                case Role.Maniac:   CheckManiacActions (player, timeStep    ); break;
            }

            player.abilities.ForEach (AnalyzeAbility);
        }
        /// <summary>
        /// An ability that does not allow movement is cancelled as soon as its carrier has moved.
        /// </summary>
        private static void AnalyzeAbility(BaseAbility ability)
        {
            ability.Analyze(false, true);

            if(!ability.allowMovement && ability.carrier.moved.value)
            {
                ability.Cancel();
            }
        }
        /// <summary>
        /// Escaped survivors do nothing. For the others, heal, free, death, scream and escape are
        /// checked in that order before the player steps. Idle runs only if nothing keeps the
        /// player busy.
        /// </summary>
        private static void CheckSurvivorActions(PlayerObject player, float timeStep)
        {
            if (player.state.state.value == PlayerState.Escaped)
            {
                return;
            }

            HealAction.Step(player);
            FreeAction.Step(player);
            DeathAction.Step(player, timeStep);
            ScreamAction.Step(player, timeStep);
            EscapeAction.Step(player);

            player.Step(timeStep, true);

            if (!player.isBusy)
            {
                IdleAction.Process(player);
            }
        }
        private static void CheckManiacActions(PlayerObject player, float timeStep)
        {
            player.Step(timeStep, false);

            if (!player.isBusy)
            {
                IdleAction.Process(player);
            }
        }
        /// <summary>
        /// Other players are hidden by walls, doors and obstacles, while objects and drops are
        /// hidden only by walls. All checks use the viewer's visionDistance, and a player always
        /// sees itself.
        /// </summary>
        private static void UpdateVisibility(PlayerObject player)
        {
            players .ForEach (pl   => { player.SetVisible (pl    , (player == pl) || GeomUtils.IsTargetVisible (player, pl, player.data.visionDistance, new string[] {"Walls", "Doors", "Obstacles"} ) ); });
            objects .ForEach (obj  => { player.SetVisible (obj   , GeomUtils.IsTargetVisible (player, obj, player.data.visionDistance, new string[] {"Walls"})                             ); });
            drops   .ForEach (drop => { player.SetVisible (drop  , GeomUtils.IsTargetVisible (player, drop, player.data.visionDistance, new string[] {"Walls"})                            ); });
        }

        /// <summary>
        /// Returns the first drop in list order that lies within 10 units, which is not necessarily
        /// the closest one, or null if none does.
        /// </summary>
        public static DropObject GetNearestDrop(Point from)
        {
            for(int i = 0; i < drops.Count; i++)
            {
                DropObject drop = drops[i];
                if(drop.GetPosition().Distance(from) < 10f)
                {
                    return drop;
                }
            }
            return null;
        }
        /// <summary>
        /// With ignore set, points already reserved by ProcessSpawn are excluded from the random
        /// choice.
        /// </summary>
        public static SpawnPoint GetRandomSpawnPoint(SpawnType type, bool ignore = false)
        {
            return spawnPoints.Where(sp => sp.type == type && (!ignore || !sp.ignore)).ToList ().Random ();
        }

        /// <summary>
        /// Coroutines run on the ActionManager instance and are recorded for
        /// ClearPendingCoroutines.
        /// </summary>
        private static void AddCoroutine(IEnumerator enumerator)
        {
            Coroutine coroutine = ActionManager.Instance.StartCoroutine (enumerator);
            pendingCoroutines.Add (coroutine);
        }
        /// <summary>
        /// Stops each recorded coroutine and removes it from the list, and null entries are removed
        /// as well. The list ends up empty.
        /// </summary>
        private static void ClearPendingCoroutines()
        {
            while (pendingCoroutines.Count > 0)
            {
                Coroutine coroutine = pendingCoroutines.First ();
                if(coroutine != null)
                {
                    ActionManager.Instance.StopCoroutine (coroutine);
                }

                pendingCoroutines.Remove (coroutine);
            }
        }

        /// <summary>
        /// Resets the player to Normal and Idle, and picks a free spawn point for the player's
        /// role. The point is reserved with ignore so no later player in the same match gets it.
        /// The player is then placed, marked ready and announced.
        /// </summary>
        private static void ProcessSpawn(PlayerObject player)
        {
            player.state.state.value = PlayerState.Normal;
            player.state.activity.value = PlayerActivity.Idle;
            SpawnPoint sp = GetRandomSpawnPoint(player.state.role == Role.Survivor ? SpawnType.Survivor : SpawnType.Maniac, true);
            sp.ignore = true;

            player.state.position.value = sp.position;
            player.ready = true;

            ActionManager.GameOutput(ActionManager.GameAction.Spawn, player);
        }
    }
}
