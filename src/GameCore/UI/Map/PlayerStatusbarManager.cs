/*
 * Owns the floating UI under anchor: ability buttons over map targets, plus a personal status bar
 * for our own player. InitTarget registers targets by unique ID, and InitPlayer subscribes to a
 * player's ability results. CheckAbility drops results for unregistered targets and routes shown
 * Heal, Free or Recover results aimed at our own PlayerObject to the personal bar. Any other
 * result updates a lazily created button, and only for the current player. Reset destroys
 * everything under anchor and drops subscriptions, so targets must be registered again afterwards.
 */
using GameCore.Data;
using GameCore.Data.Pools;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map.Abilities;
using GameCore.UI.Prefab;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class PlayerStatusbarManager : MonoBehaviour
	{
		public Transform anchor;

		private UIStatusBarPlayer currentPlayerStatusBar;

		private UIFollowTarget currentPlayerStatusBarFollowComponent;

		private PlayerObject currentPlayer;

		private ConnectionCollector tails = new ConnectionCollector();

		private Dictionary<PlayerObject, GameObject> dictOfBars = new Dictionary<PlayerObject, GameObject>();

		private Dictionary<string, GameObject> dictOfTargets = new Dictionary<string, GameObject>();

		/// <summary>
		/// Keyed by ability id followed by target ID; for example, "Heal" and "7" give "Heal7".
		/// </summary>
		private Dictionary<string, UIAbilityButton> dictOfAbilities = new Dictionary<string, UIAbilityButton>();

		public static PlayerStatusbarManager inst
		{
			get
			{
				return UIMap.inst.GetComponent<PlayerStatusbarManager>();
			}
		}

		public void Reset()
		{
			// Destroy is deferred to the end of the frame, so the child list stays intact while
			// this loop runs.
			foreach (Transform transform in this.anchor)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			this.dictOfBars.Clear();
			this.dictOfTargets.Clear();
			this.dictOfAbilities.Clear();
			// Nulling the reference makes the next personal update create a new bar, since the old
			// one is destroyed with anchor's children.
			this.currentPlayerStatusBar = null;
			this.tails.Dispose();
		}

		public void InitTarget(IMapObject target, GameObject gameObject)
		{
			// Dictionary.Add throws on a duplicate ID, so each target can be registered only once
			// between resets.
			this.dictOfTargets.Add(target.GetUniqueID(), gameObject);
		}

		private UIAbilityButton GetAbility(IMapObject target, GameCore.Common.Game.Abilities.BaseAbility ability)
		{
			string uniqueID = target.GetUniqueID();
			string key = ability.ability.id + uniqueID;
			if (this.dictOfAbilities.ContainsKey(key))
			{
				return this.dictOfAbilities[key];
			}
			// The new button is parented to anchor and set to follow the registered target object.
			// dictOfTargets must already hold the ID, which CheckAbility checks first.
			GameObject gameObject = NGUITools.AddChild(this.anchor.gameObject, PrefabCollection.GetPrefab<UIAbilityButton>());
			gameObject.GetComponent<UIAbilityButton>().Init(target, ability);
			gameObject.GetComponent<UIFollowTarget>().target = this.dictOfTargets[uniqueID].transform;
			gameObject.GetComponent<UIFollowTarget>().enabled = true;
			this.dictOfAbilities.Add(key, gameObject.GetComponent<UIAbilityButton>());
			return this.dictOfAbilities[key];
		}

		public void SetCurrentPlayer(PlayerObject player)
		{
			this.currentPlayer = player;
		}

		public void InitPlayer(PlayerObject player)
		{
			player.abilityStream.Listen(delegate(AbilityCheckResult checkResult)
			{
				// player is captured here, so each result is checked against the player it came
				// from.
				this.CheckAbility(checkResult, player);
			}, Priority.Normal).AddTo(this.tails);
		}

		private void CheckAbility(AbilityCheckResult checkResult, PlayerObject player)
		{
			GameCore.Common.Game.Abilities.BaseAbility ability = checkResult.ability;
			IMapObject target = checkResult.target;
			GameCore.Common.Game.Abilities.AbilityStatus status = checkResult.status;
			// Statuses at NotReady or above may be routed to our own status bar.
			bool isShown = status >= GameCore.Common.Game.Abilities.AbilityStatus.NotReady;
			if (!this.dictOfTargets.ContainsKey(target.GetUniqueID()))
			{
				return;
			}
			// A true result means the personal bar has taken it, so no button is touched.
			if (isShown && this.CheckSelfAbility(ability))
			{
				return;
			}
			// Reference comparison: only results from the player passed to SetCurrentPlayer drive
			// buttons.
			if (object.ReferenceEquals(player, this.currentPlayer))
			{
				this.GetAbility(target, ability).UpdateState(status);
			}
		}

		private bool CheckSelfAbility(GameCore.Common.Game.Abilities.BaseAbility ability)
		{
			if (ability.target == null)
			{
				return false;
			}
			// Exact type match, so a subclass of PlayerObject is not routed here.
			if (ability.target.GetType() != typeof(PlayerObject))
			{
				return false;
			}
			if (!((PlayerObject)ability.target).isOurPlayerObject)
			{
				return false;
			}
			// Ids are compared case-insensitively. Any id other than these three returns false and
			// falls through to the button path.
			if (string.Compare(ability.ability.id, "Heal", true) == 0)
			{
				this.UpdateCurrentPlayerStatusBar(ability);
			}
			else if (string.Compare(ability.ability.id, "Free", true) == 0)
			{
				this.UpdateCurrentPlayerStatusBar(ability);
			}
			else
			{
				if (string.Compare(ability.ability.id, "Recover", true) != 0)
				{
					return false;
				}
				this.UpdateCurrentPlayerStatusBar(ability);
			}
			return true;
		}

		/// <summary>
		/// Creates the personal status bar lazily, following our own player whoever the camera shows.
		/// </summary>
		private void CheckCurrentPlayerStatusBar()
		{
			if (this.currentPlayerStatusBar == null)
			{
				this.currentPlayerStatusBar = PrefabObject.InstantiatePrefab("ObjectStatusbarPlayer", this.anchor).GetComponent<UIStatusBarPlayer>();
				this.currentPlayerStatusBarFollowComponent = this.currentPlayerStatusBar.GetComponent<UIFollowTarget>();
				this.currentPlayerStatusBarFollowComponent.target = Level.instance.characterController.transform;
				this.currentPlayerStatusBarFollowComponent.enabled = true;
			}
			// The bar is lifted by Vector3.up * 100 while hanged and reset otherwise; this is
			// re-checked on every update.
			if (Level.instance.characterController.playerObject.state.isHanged.value)
			{
				this.currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 100f;
			}
			else
			{
				this.currentPlayerStatusBarFollowComponent.offsetPosition = Vector3.up * 0f;
			}
		}

		private void UpdateCurrentPlayerStatusBar(GameCore.Common.Game.Abilities.BaseAbility ability)
		{
			this.CheckCurrentPlayerStatusBar();
			this.currentPlayerStatusBar.UpdateStatus(ability);
		}

		/// <summary>
		/// Entry point for recovery progress from outside the ability stream; it also creates the
		/// bar when needed.
		/// </summary>
		public void UpdateCurrentPlayerStatusBarRecover(float recoverProgress)
		{
			this.CheckCurrentPlayerStatusBar();
			this.currentPlayerStatusBar.UpdateStatusRecover(recoverProgress);
		}
	}
}
