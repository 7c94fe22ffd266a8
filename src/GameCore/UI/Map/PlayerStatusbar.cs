/*
 * Labels a player's floating status bar with the username, coloured green for Survivor and red for
 * any other role.
 */
using GameCore.Data;
using GameCore.UI.Common.Gizmos;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class PlayerStatusbar : MonoBehaviour
	{
		public UILabel username;

		private PlayerObject player;

		private UIFollowTarget followValue;

		private UIFollowTarget follow
		{
			get
			{
				// The follow component is looked up once and then cached.
				if (this.followValue == null)
				{
					this.followValue = base.gameObject.GetComponent<UIFollowTarget>();
				}
				return this.followValue;
			}
		}

		public void Init(PlayerObject pl)
		{
			this.player = pl;
			base.enabled = true;
			this.username.text = this.player.state.username;
			this.username.color = ((this.player.state.role != Role.Survivor) ? new Color(0.71f, 0.15f, 0.19f, 1f) : new Color(0.11f, 0.71f, 0.24f, 1f));
		}
	}
}
