/*
 * Screen-space button over a drop that sends our character to collect it when clicked. Init spawns
 * it under the status-bar anchor and makes it follow the drop's view. OnClick issues the move, and
 * Update removes the button once the drop or its view is gone.
 */
using System;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class GoToButton : MonoBehaviour
	{
		public static GameCore.Common.Game.Controller.MoveController controller;

		[NonSerialized]
		public GameCore.Data.DropObject drop;

		[NonSerialized]
		public GameCore.UI.Map.DropView dropView;

		private float lastTime;

		private void OnClick()
		{
			if (this.drop == null)
			{
				return;
			}
			// Our own character's MoveController receives the Collect ability together with this
			// drop.
			GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.MenuClick);
			GameCore.Common.Game.Controller.MoveController moveController = GameCore.Common.Game.CharController.ourCharController.gameObject.GetComponent<GameCore.Common.Game.Controller.MoveController>();
			GameCore.Common.Game.Abilities.Collect ability = GameCore.Data.PlayerObject.ourPlayerObject.GetAbility<GameCore.Common.Game.Abilities.Collect>(false);
			moveController.Input(ability, this.drop);
		}

		private void Update()
		{
			// Unity's overloaded null check also catches a destroyed DropView, so the button
			// disappears along with it.
			if (this.drop == null || this.dropView == null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		public static void Init(GameCore.Data.DropObject d, GameCore.UI.Map.DropView dv)
		{
			// The button is parented to the shared anchor, so PlayerStatusbarManager.Reset
			// destroys it as well.
			GameObject gameObject = GameCore.UI.Prefab.PrefabObject.InstantiatePrefab("ObjectMoveToButton", PlayerStatusbarManager.inst.anchor);
			gameObject.GetComponent<GoToButton>().drop = d;
			gameObject.GetComponent<GoToButton>().dropView = dv;
			gameObject.GetComponent<GameCore.UI.Common.Gizmos.UIFollowTarget>().target = dv.transform;
			gameObject.GetComponent<GameCore.UI.Common.Gizmos.UIFollowTarget>().enabled = true;
			ReactiveUI.SetActiveSafe(gameObject, true);
		}
	}
}
