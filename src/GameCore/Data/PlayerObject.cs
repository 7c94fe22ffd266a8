/*
 * Holds the in-game state of one player and controls how other players heal or free them. Scream
 * carries a fear or pain cry; the player's scream listener rolls whether it succeeds, and the cry
 * can be turned into a minimap notification. PlayerObject keeps skills, abilities, effects, item
 * slots and many event streams. Changes to effects recompute stun and camera distance, and most
 * numeric tuning goes through GetModifier, which adds each effect's value for a named parameter to
 * a base value. Heal and free progress from other players goes through
 * UpdateValueWithRewardCalculation, which tracks each contributor's share and fills the
 * RewardsController tallies when progress reaches 1. Step advances timers, ability speed decay and
 * notification expiry by the delta it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCore.Server.Game;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Skills;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Effects;
using PluginsRoot.ZergRush;
using GameCore.UI.Rewards;
using GameCore.Data.Pools;

namespace GameCore.Data
{
    /// <summary>
    /// A fear or pain cry from a player; chance is the base probability, and success is filled in
    /// by the player's screamStream listener.
    /// </summary>
    public class Scream
    {
        public static string FEAR = "fear";
        public static string PAIN = "pain";

        public PlayerObject player;
        public string type;
        public float chance;
        public bool success;

        public Scream(PlayerObject player, string type, float chance)
        {
            this.player = player;
            this.type = type;
            this.chance = chance;
        }

        /// <summary>
        /// Builds a new notification on each read. Any type other than FEAR is shown as pain, and
        /// the text is the player's short name followed by a fixed phrase for that type.
        /// </summary>
        public MinimapNotification notification
        {
            get
            {
                var notification = new MinimapNotification();
                notification.minimapEvent = (type == FEAR) ? MinimapEvent.Fear : MinimapEvent.Pain;
                notification.target = player;
                notification.text = string.Format("{0} {1}", player.state.shortUsername, (type == FEAR) ? "кричит от страха" : "вопит от боли");
                return notification;
            }
        }
    }

    public class PlayerObject : IMapObject
    {
        /// <summary>
        /// Read by FinishHealing, FinishSaving and StepPoolObject as the player who receives
        /// experience and whose vision decides whether a step is visible.
        /// </summary>
        public static PlayerObject ourPlayerObject;
        public bool isOurPlayerObject;
        string uniqueID;
        /// <summary>
        /// Visibility flags per object; GetVisible treats any object that was never set as
        /// invisible.
        /// </summary>
        public Dictionary<IMapObject, Boolean> visibility = new Dictionary<IMapObject, bool>();
        public PlayerData state;
        public CharactersStorage.CharacterData data;
        public List<BaseSkill> skills = new List<BaseSkill>();
        public List<BaseAbility> abilities = new List<BaseAbility>();
        public CellList<BaseEffect> effects = new CellList<BaseEffect>();
        /// <summary>
        /// The 3 is only a capacity: the list starts with no slots, so item lookups find nothing
        /// until cells are added.
        /// </summary>
        public List<Cell<BaseItem>> slots = new List<Cell<BaseItem>>(3);
        public Stream<AbilityCheckResult> abilityStream = new Stream<AbilityCheckResult>();
        public Stream<BaseAbility> abilityStartStream = new Stream<BaseAbility>();
        public Stream<BaseAbility, float> abilityProgressDeltaStream = new Stream<BaseAbility, float>();
        public Stream<Scream> screamStream = new Stream<Scream>();
        public Stream<Data.MapObjects.Step> stepStream = new Stream<Data.MapObjects.Step>();
        public Stream<string> damageStream = new Stream<string>();
        public Stream<string> specialActionStream = new Stream<string>();
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();
        public Stream<IMapObject> attackStream = new Stream<IMapObject>();
        public Stream<float> speedStream = new Stream<float>();
        public Stream<float> deathStream = new Stream<float>();
        public Stream<string, float> soundStream = new Stream<string, float>();
        public Stream<IMapObject, float> speedUpStream = new Stream<IMapObject, float>();
        public Stream<int, bool> expStream = new Stream<int, bool>();
        public Stream<float> recoverProgress = new Stream<float>();
        public Stream<bool> teleportProgressStream = new Stream<bool>();
        public Stream<int, int> notBaseItemStream = new Stream<int, int>();
        public Stream<string> debugStream = new Stream<string>();
        public CellList<MinimapNotification> notifications = new CellList<MinimapNotification>();

        public Cell<float> abilitySpeed = new Cell<float>(0f);
        public Cell<bool> moved = new BoolCell();
        public Cell<bool> stunned = new BoolCell();
        public Cell<float> cameraDistance = new Cell<float>(45f);
        public bool ready = false;
        public int deathCount = 0;
        public FloatCell healProgress = new FloatCell();
        public FloatCell freeProgress = new FloatCell();
        public FloatCell teleportProgress = new FloatCell();
        public FloatCell deathProgress = new FloatCell();
        /// <summary>
        /// Running totals of heal and free amounts; each 0.01 gathered triggers one pain roll.
        /// </summary>
        public float healCheck = 0f;
		public float freeCheck = 0f;
        public float healBlocked = 0f;
        public float freeBlocked = 0f;
        public float timeBeforeScreamPain = 0.0f;
        public float timeBeforeScreamFear = 0.0f;
        public float timeBeforeStartGame = 1.0f;
        /// <summary>
        /// Set to 0.3 on each heal or free contribution and counted down to 0 by Step, in survival
        /// mode only; timerHealSelf also covers a player freeing themselves.
        /// </summary>
        public float timerHealSelf;
        public float timerHealByOther;

        /// <summary>
        /// Each contributor's share of this player's current heal or free progress, kept up to date
        /// by UpdateValueWithRewardCalculation.
        /// </summary>
        private Dictionary<PlayerObject, float> dictionaryOfHealing = new Dictionary<PlayerObject, float>();
        private Dictionary<PlayerObject, float> dictionaryOfFree = new Dictionary<PlayerObject, float>();
        /// <summary>
        /// Reward progress per helper in percent points, fed only by positive contributions from
        /// other players.
        /// </summary>
        private Dictionary<PlayerObject, PlayerRewardProgress> dictionaryOfProgressHeal = new Dictionary<PlayerObject, PlayerRewardProgress>();
        private Dictionary<PlayerObject, PlayerRewardProgress> dictionaryOfProgressSave = new Dictionary<PlayerObject, PlayerRewardProgress>();

        public PlayerObject()
        {
            // Both listeners run again on every change to the effect list, so stunned and
            // cameraDistance follow the effects without polling.
            effects.updateStream.Listen(_ =>
            {
                stunned.value = effects.OfType<StunEffect>().Any();
            });
            effects.updateStream.Listen(_ =>
            {
                cameraDistance.value = GetModifier("cameraDistance", 45f);
            });
            // The roll result is written into the Scream itself; for example, chance 0.5 with
            // effects adding 0.5 to the fear.chance parameter rolls at 0.75.
            screamStream.Listen(val =>
            {
                float curChance = val.chance * GetModifier(val.type + ".chance", 1f);
                val.success = GameLogic.random.RollWithChance(curChance);
            });
        }

        /// <summary>
        /// Derived from the hash code once and cached, so later calls return the same string.
        /// </summary>
        public string GetUniqueID()
        {
            if (null == uniqueID)
            {
                uniqueID = GetHashCode().ToString();
            }
            return uniqueID;
        }

        public Point GetPosition()
        {
            return state.position.value;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
        }

        public virtual float GetState()
        {
            return 1.0f;
        }

        public float Distance(IMapObject target)
        {
            return Distance(target.GetPosition());
        }

        public float Distance(Point target)
        {
            return GetPosition().Distance(target);
        }

        public float Direction(IMapObject target)
        {
            return Direction(target.GetPosition());
        }

        public float Direction(Point target)
        {
            return GetPosition().Direction(target);
        }

        /// <summary>
        /// Returns true if the current state equals any of the given states; with no arguments it
        /// returns false.
        /// </summary>
        public bool CheckState(params PlayerState[] parameters)
        {
            var state = this.state.state.value;
            for (int i = 0, max = parameters.Length; i < max; i++)
            {
                if (parameters[i] == state)
                    return true;
            }
            return false;
        }

        public bool CheckState(List<PlayerState> parameters)
        {
            var state = this.state.state.value;
            for (int i = 0, max = parameters.Count; i < max; i++)
            {
                if (parameters[i] == state)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The current state's base speed from level data plus effect bonuses on '&lt;state
        /// name&gt;.speed'; the state enum's integer value indexes the level's state table.
        /// </summary>
        public float speedMultiplier
        {
            get
            {
                var data = GameLogic.levelData.states.states[(int)state.state.value];
                return GetModifier(data.name + ".speed", data.speed);
            }
        }

        /// <summary>
        /// Multiplies rather than adds: a state duration of 2 with effects summing 0.5 on
        /// '&lt;name&gt;.duration' gives 2 × 1.5 = 3.
        /// </summary>
        public float durationMultilpier
        {
            get
            {
                var data = GameLogic.levelData.states.states[(int)state.state.value];
                return data.duration * GetModifier(data.name + ".duration", 1f);
            }
        }

        public void SetVisible(IMapObject obj, bool visible)
        {
            visibility[obj] = visible;
        }

        public bool GetVisible(IMapObject obj)
        {
            return obj != null && visibility.ContainsKey(obj) && visibility[obj];
        }

        public T GetSkill<T>() where T : BaseSkill
        {
            for (int i = 0; i < skills.Count; i++)
            {
                var result = skills[i] as T;
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// The first match in list order wins; when active is set, only a busy ability of type T is
        /// returned.
        /// </summary>
        public T GetAbility<T>(bool active = false) where T : BaseAbility
        {
            for (int i = 0; i < abilities.Count; i++)
            {
                var result = abilities[i] as T;
                if (result != null)
                {
                    if (!active || result.busy)
                        return result;
                }
            }
            return null;
        }

        public bool isBusy
        {
            get
            {
                return abilities.Any(abil => abil.busy);
            }
        }

        public bool HasEffect<T>() where T : BaseEffect
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i] is T)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the effects to the base: base 1 with effects giving 0.2 and -0.1 returns 1.1, and
        /// with no effects the base is returned unchanged.
        /// </summary>
        public float GetModifier(string parameter, float baseValue = 1f)
        {
            var sum = baseValue;
            for (int i = 0; i < effects.Count; i++)
            {
                sum += effects[i].GetValue(parameter);
            }
            return sum;
        }

        /// <summary>
        /// T has no constraint; when checkActiveState is set, an inactive match is skipped and the
        /// search moves on to later slots.
        /// </summary>
        public BaseItem GetItem<T>(bool checkActiveState = false)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                var item = slots[i].value;
                if (item != null && item is T)
                {
                    if (checkActiveState)
                    {
                        if (item.active.value)
                            return item;
                    }
                    else
                        return item;
                }
            }
            return null;
        }

        public bool HasEmptySlot()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                var item = slots[i].value;
                if (item == null)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckActiveFirstAid()
        {
            foreach (var slot in slots)
                if (slot != null && slot.value != null && (slot.value as GameCore.Common.Game.Items.FirstAid) != null)
                    if (slot.value.active.value)
                        return true;
            return false;
        }

        /// <summary>
        /// A delta within float.Epsilon of zero sends nothing, so calls that keep the default
        /// visualDelta of 0 stay silent.
        /// </summary>
        public void SpeedUp(IMapObject target, float delta)
        {
            if (Mathf.Abs(delta) > float.Epsilon)
            {
                speedUpStream.Send(target, delta);
            }
        }

        /// <summary>
        /// A time or distance of zero or less falls back to the class defaults. Targets farther
        /// than that distance from this player are dropped. A notification already stored with the
        /// same event and target is refreshed in place rather than added, so each pair appears only
        /// once.
        /// </summary>
        public void SendNotification(MinimapNotification notification, float time = 0f, float distance = 0f)
        {
            if (null == notification)
                return;

            if (distance <= 0f)
            {
                distance = notificationDistance;
            }
            if (notification.target.Distance(this) > distance)
            {
                return;
            }
            if (time <= 0f)
            {
                time = notificationTime;
            }
            notification.time = time;
            notification.position = notification.target.GetPosition();

            var existed = notifications.FirstOrDefault(not => not.minimapEvent == notification.minimapEvent && not.target == notification.target);
            if (null != existed)
            {
                existed.position = notification.position;
                existed.time = notification.time;
            }
            else
            {
                notifications.Add(notification);
            }
        }

        public void SeeStep(Data.MapObjects.Step step)
        {
            stepStream.Send(step);
        }
		
		/// <summary>
		/// Moves valueCell by div and records each contributor's share in dictProgress. Growth
		/// stops at 1: the last div is cut to the remainder, then each contributor holding more
		/// than half gets one completion in dictCompleted, and the rest have their share × 100,
		/// truncated, added to dictHalped. Example: A holds 0.75 and B 0.125, then B adds 0.25;
		/// only 0.125 counts, B ends at 0.25, A completes and B gets 25 helped. Shares are not
		/// cleared on finish.
		/// </summary>
		public static void UpdateValueWithRewardCalculation(
			Dictionary<PlayerObject, int> dictCompleted, 
			Dictionary<PlayerObject, int> dictHalped, 
			Dictionary<PlayerObject, float> dictProgress, 
			FloatCell valueCell, 
			float div,
			PlayerObject playerObject)
		{
			if (div > 0f && valueCell.value < 1f)
			{
				bool stateFinish = false;
				if (valueCell.value + div >= 1f) 
				{
					div = 1f - valueCell.value;
					stateFinish = true;
				}
				else
				{
					valueCell.value += div;		
				}
				
				if (dictProgress.ContainsKey(playerObject))
				{
					dictProgress[playerObject] = dictProgress[playerObject] + div;
				}
				else
				{
					dictProgress.Add(playerObject, div);
				}
				
				if (stateFinish)
				{
					if (dictProgress.Count > 0)
					{
						foreach (var item in dictProgress.Keys.ToList())
						{
							if (dictProgress[item] > 0.5f)
							{
								if (dictCompleted.ContainsKey(item))
								{
									dictCompleted[item] = dictCompleted[item] + 1;	
								}
								else
								{
									dictCompleted.Add(item, 1);
								}
							}
							else
							{
								if (dictHalped.ContainsKey(item))
								{
									dictHalped[item] = dictHalped[item] + (int)(dictProgress[item] * 100);	
								}
								else
								{
									dictHalped.Add(item, (int)(dictProgress[item] * 100));
								}
							}
						}
					}
					// Set here rather than added, because the finishing div was not applied above.
					valueCell.value = 1f;						
				}
			}
			else
			if (div < 0f && valueCell.value >= 0f)
			{
				// When shrinking, reaching 0 clears all shares; otherwise each share is scaled by
				// new value / old value. Example: value 0.5 with shares 0.25 and 0.25 and div
				// -0.25 leaves 0.25, with 0.125 each.
				if (valueCell.value + div <= 0f)
				{
					valueCell.value = 0f;
					dictProgress.Clear();
				}
				else
				{
					float oldValue = valueCell.value;
					valueCell.value += div;		

					if (dictProgress.Count > 0)
					{
						foreach (var item in dictProgress.Keys.ToList())
						{
							dictProgress[item] = dictProgress[item] * valueCell.value / oldValue;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The amount is scaled by the healer's heal.exp modifier. Healing oneself only clamps
		/// progress into 0..1 and earns nothing. Healing another player goes through the shared
		/// reward calculation and, when the amount is positive, adds to that healer's reward
		/// progress. FinishHealing is checked after every call from another player while progress
		/// is at 1.
		/// </summary>
		public void HealByCharacter(PlayerObject playerObject, float value, float visualDelta = 0f)
		{
			value *= playerObject.GetModifier("heal.exp", 1f);
			if (playerObject == this)
			{
				timerHealSelf = 0.3f;
				healProgress.value = Mathf.Clamp(healProgress.value + value,0f,1f);
				if (healProgress.value > 1f)
				{
					healProgress.value = 1f;
				}
			}
			else
			{
				timerHealByOther = 0.3f;
				if (healProgress.value < 1f) 
				{
					PlayerRewardFinishing.UpdateState(playerObject, this);
					UpdateValueWithRewardCalculation(RewardsController.dictionaryRewardHealComplete, RewardsController.dictionaryRewardHealHelped, dictionaryOfHealing, healProgress, value, playerObject);
					if (value > 0f)
					{
						PlayerAddRewardHeal(playerObject, value);	
					}
				}

				if (healProgress.value >= 1f)
				{
					FinishHealing();
				}
			}
			playerObject.SpeedUp(this, visualDelta);
			// One pain roll each time the total passes 0.01, at 0.01 times the healer's
			// pain.chance modifier. For example, a value of 0.025 rolls once and leaves 0.015, so
			// the next call rolls again; there is at most one roll per call.
			healCheck += value;
			if (healCheck >= 0.01f)
			{
				healCheck -= 0.01f;
				HealSpeedUpCheck(playerObject, 0.01f * playerObject.GetModifier("pain.chance"));
			}
		}
		
		/// <summary>
		/// On success the patient screams and loses 0.1 (times heal.exp). That negative call lowers
		/// healCheck, so with a positive heal.exp it makes no further roll.
		/// </summary>
		public void HealSpeedUpCheck(PlayerObject player, float probability)
		{
			if (GameLogic.random.RollWithChance(probability))
			{
				ActionManager.Do(this, ActionManager.PlayerAction.Scream, new Scream(this, Scream.PAIN, 1f));
				HealByCharacter(player, -0.1f);
			}
		}
		
		/// <summary>
		/// Follows the same flow as HealByCharacter for freeProgress, using free.exp, the free
		/// reward tallies and FinishSaving; it shares timerHealSelf, timerHealByOther and the
		/// pain.chance roll.
		/// </summary>
		public void FreeByCharacter(PlayerObject playerObject, float value, float visualDelta = 0f)
		{
			value *= playerObject.GetModifier("free.exp", 1f);
			if (playerObject == this)
			{
				timerHealSelf = 0.3f;
				freeProgress.value = Mathf.Clamp(freeProgress.value + value,0f,1f);
				if (freeProgress.value > 1f)
				{
					freeProgress.value = 1f;
				}
			}
			else
			{
				timerHealByOther = 0.3f;
				if (freeProgress.value < 1f)
				{
					PlayerRewardFinishing.UpdateState(playerObject, this);
					UpdateValueWithRewardCalculation(RewardsController.dictionaryRewardFreeComplete, RewardsController.dictionaryRewardFreeHelped, dictionaryOfFree, freeProgress, value, playerObject);
					if (value > 0f)
					{
						PlayerAddRewardSave(playerObject, value);
					}
				}

				if (freeProgress.value >= 1f)
				{
					FinishSaving();
				}
			}
			playerObject.SpeedUp(this, visualDelta);
			freeCheck += value;
			if (freeCheck >= 0.01f)
			{
				freeCheck -= 0.01f;
				FreeSpeedUpCheck(playerObject, 0.01f * playerObject.GetModifier("pain.chance"));
			}
		}
		
		public void FreeSpeedUpCheck(PlayerObject player, float probability)
		{
			if (GameLogic.random.RollWithChance(probability))
			{
				ActionManager.Do(this, ActionManager.PlayerAction.Scream, new Scream(this, Scream.PAIN, 1f));
				FreeByCharacter(player, -0.1f);
			}
		}

		/// <summary>
		/// Starts a new round by clearing progress and contributor shares; RewardsController
		/// tallies and reward progress are left as they are.
		/// </summary>
		public void ResetCalculationHeal()
		{
			healProgress.value = 0f;
			dictionaryOfHealing.Clear();
		}

		public void ResetCalculationFree()
		{
			freeProgress.value = 0f;
			dictionaryOfFree.Clear();
		}

		/// <summary>
		/// isSurvival only controls whether the heal timers count down.
		/// </summary>
		public void Step(float delta, bool isSurvival)
        {
            if (timeBeforeStartGame > 0.0f)
            {
                timeBeforeStartGame -= delta;
                if (timeBeforeStartGame < 0.0f)
                {
                    timeBeforeStartGame = 0.0f;
                }
            }
            
            // Ability speed above 1 decays by 0.05 per second, and any value below 1 snaps to 1;
            // for example, 1.5 with delta 2 becomes 1.4.
            abilitySpeed.value = 1f + Mathf.Max((abilitySpeed.value - 1f) - delta * 0.05f, 0f);
            healBlocked -= delta;
            freeBlocked -= delta;
            for (int i = 0; i < notifications.Count; i++)
            {
                var notification = notifications[i];

                var distance = notification.position.Distance(GetPosition());
                // Coming within notificationNearDistance of a notification dismisses it: with
                // delay and time zeroed, it is removed in this same pass.
                if (distance < notificationNearDistance)
                {
                    notification.delay = 0f;
                    notification.time = 0f;
                }

                // delay runs out first, then time, then the notification is removed; i-- stops the
                // next entry from being skipped after Remove.
                if (notification.delay > 0f)
                {
                    notification.delay -= delta;
                }
                else if (notification.time > 0f)
                {
                    notification.time -= delta;
                }
                else
                {
                    notifications.Remove(notification);
                    i--;
                }
            }
            
            if (isSurvival)
            {
                if (timerHealSelf > 0.0f)
                {
                    timerHealSelf -= delta;
                    if (timerHealSelf < 0.0f)
                    {
                        timerHealSelf = 0.0f;
                    }
                }
                if (timerHealByOther > 0.0f)
                {
                    timerHealByOther -= delta;
                    if (timerHealByOther < 0.0f)
                    {
                        timerHealByOther = 0.0f;
                    }
                }
            }
        }

		private void FinishHealing()
		{
			// Experience goes to ourPlayerObject only when another player is healed and
			// PlayerRewardFinishing.CheckState accepts the pair; FinishSaving does the same with
			// expForFree.
			var reward = PlayerRewardFinishing.GetRewardValue(RewardsController.expForHeal, this);
			if (!isOurPlayerObject && PlayerRewardFinishing.CheckState(ourPlayerObject, this))
			{
				RewardsController.survivalPlayersHealed ++;
				RewardsController.survivalExpGained += reward;
				ourPlayerObject.expStream.Send(reward, true);
			}
		}
		
		/// <summary>
		/// Contributions from oneself are ignored. Each carrier's progress is created on first use,
		/// and the fraction is recorded ×100 as percent points.
		/// </summary>
		private void PlayerAddRewardHeal(PlayerObject carrier, float reward)
		{
			if (this == carrier)
			{
				return;
			}

			if (!dictionaryOfProgressHeal.ContainsKey(carrier))
			{
				dictionaryOfProgressHeal.Add(carrier, new PlayerRewardProgress(carrier));
			}
			dictionaryOfProgressHeal[carrier].AddReward(reward * 100);
		}
		
		private void FinishSaving()
		{
			var reward = PlayerRewardFinishing.GetRewardValue(RewardsController.expForFree, this);
			if (!isOurPlayerObject && PlayerRewardFinishing.CheckState(ourPlayerObject, this))
			{
				RewardsController.survivalPlayersSaved ++;
				RewardsController.survivalExpGained += reward;
				ourPlayerObject.expStream.Send(reward, true);
			}
		}
		
		private void PlayerAddRewardSave(PlayerObject carrier, float reward)
		{
			if (this == carrier)
			{
				return;
			}

			if (!dictionaryOfProgressSave.ContainsKey(carrier))
			{
				dictionaryOfProgressSave.Add(carrier, new PlayerRewardProgress(carrier));
			}
			dictionaryOfProgressSave[carrier].AddReward(reward * 100);
		}
		
		/// <summary>
		/// Passes both per-carrier maps to PlayerRewardProgress.Check.
		/// </summary>
		public void PlayerHealSaveUpdate()
		{
			PlayerRewardProgress.Check(dictionaryOfProgressHeal);
			PlayerRewardProgress.Check(dictionaryOfProgressSave);
		}

    /// <summary>
    /// Defaults for the range and lifetime used by SendNotification, and the radius within which
    /// Step dismisses a notification.
    /// </summary>
    private static float notificationDistance = 200f;
    private static float notificationNearDistance = 5f;
    private static float notificationTime = 5f;
}
}
