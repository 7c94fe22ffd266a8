/*
 * Shows timed minimap notifications as coloured arrows and labels that point from the player
 * toward each event. Init subscribes to the player's notification stream. Each notification then
 * runs a coroutine that adds it to the visible list after its delay and removes it when its time
 * ends. FixedUpdate maps list entries onto the fixed arrow and label slots on every physics step.
 */
using GameCore.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Map.Minimap
{
	public class UIMinimap : MonoBehaviour
	{
		public ArrowAngleDistancer[] actions;

		public UILabel[] texts;

		private PlayerObject _player;

		public List<Color> colors = new List<Color>();

		/// <summary>
		/// Order matters here: entry i is drawn in slot i, and entries beyond the slot count wait
		/// until earlier ones leave.
		/// </summary>
		private List<MinimapNotification> notifications = new List<MinimapNotification>();

		private ConnectionCollector tails = new ConnectionCollector();

		public static UIMinimap instance
		{
			get
			{
				return GameCore.Common.StateMachine.PanelPool.Get<UIMap>().GetComponent<UIMinimap>();
			}
		}

		public static void ClearNotifications()
		{
			UIMinimap.instance.notifications.Clear();
		}

		public void Init(PlayerObject player)
		{
			player.notifications.addStream.Listen(delegate(MinimapNotification notification)
			{
				base.StartCoroutine(this.ShowNotification(notification));
			}, Priority.Normal).AddTo(this.tails);
		}

		/// <summary>
		/// Subscriptions are dropped here, but queued notifications remain until ClearNotifications
		/// is called.
		/// </summary>
		public void Reset()
		{
			this._player = null;
			this.tails.Dispose();
		}

		private IEnumerator ShowNotification(MinimapNotification notification)
		{
			// _player is set before the entry enters the list that FixedUpdate reads positions
			// against.
			if (this._player == null)
			{
				this._player = Level.instance.characterController.playerObject;
			}
			while (notification.delay > 0f)
			{
				yield return null;
			}
			this.notifications.Add(notification);
			while (notification.time > 0f)
			{
				yield return null;
			}
			// ClearNotifications may have emptied the list in the meantime; in that case removal
			// is skipped.
			if (!this.notifications.Contains(notification))
			{
				yield break;
			}
			this.notifications.Remove(notification);
		}

		private void FixedUpdate()
		{
			for (int i = 0; i < this.actions.Length; i++)
			{
				MinimapNotification minimapNotification = (this.notifications.Count <= i) ? null : this.notifications[i];
				// colors is indexed by the event's enum value, so it needs an entry for each value
				// that is used.
				Color color = (minimapNotification != null) ? this.colors[(int)minimapNotification.minimapEvent] : Color.black;
				ReactiveUI.SetActiveSafe(this.actions[i], minimapNotification != null);
				if (minimapNotification != null)
				{
					this.actions[i].sprArrowSmall.color = color;
					ReactiveUI.SetActiveSafe(this.actions[i].sprArrowSmall.gameObject, false);
					this.actions[i].sprArrowBig.color = color;
					// Because the small arrow was just switched off, the big one is the arrow
					// shown for an active slot.
					ReactiveUI.SetActiveSafe(this.actions[i].sprArrowBig.gameObject, !this.actions[i].sprArrowSmall.gameObject.activeSelf);
				}
				// texts is indexed by the same slot number, so it needs at least as many labels as
				// there are arrows.
				UILabel label = this.texts[i];
				label.text = ((minimapNotification != null) ? minimapNotification.text : string.Empty);
				label.color = color;
				ReactiveUI.SetActiveSafe(label.gameObject, minimapNotification != null);
				if (minimapNotification != null)
				{
					// The angle is 135 minus the direction of the offset from the player to the
					// event, so a direction of 45 gives 90.
					float angle = 135f - (minimapNotification.position - this._player.GetPosition()).Direction();
					this.actions[i].SetAngle(angle);
				}
			}
		}
	}
}
