/*
 * One roster entry per character: the name, a brightness that differs between AI and human, and an
 * icon per PlayerState. Init fills the entry and subscribes to the character's debug stream, which
 * replaces the name text. SwitchState and UpdateProgress then track state changes and the hanged
 * countdown.
 */
using GameCore.Data;
using GameCore.UI.Common.Gizmos;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class UIMapCharacterStatus : MonoBehaviour
	{
		public const float darkValuePlayer = 0f;

		public const float darkValueAI = 0.3f;

		public GameObject stateNormal;

		public GameObject stateWounded;

		public GameObject stateStunned;

		public GameObject stateHanged;

		public GameObject stateKilled;

		public GameObject stateEscaped;

		public UI2DSprite deathProgress;

		public UILabel playerName;

		private PlayerState currentState;

		private ConnectionCollector tails = new ConnectionCollector();

		public void Init(GameCore.Common.Game.CharController ch)
		{
			// Drops the previous character's subscription so that a reused entry listens to one
			// character only.
			this.tails.Dispose();
			this.playerName.text = ch.state.shortUsername;
			float darkValue = (!ch.state.ai) ? darkValuePlayer : darkValueAI;
			// AI: 0.3 black + 0.7 white = (0.7, 0.7, 0.7, 1). Human players stay white; alpha is 1
			// in both cases.
			this.playerName.color = Color.black * darkValue + Color.white * (1f - darkValue);
			UIWidget component = this.stateNormal.GetComponent<UIWidget>();
			Color color = this.playerName.color;
			this.stateKilled.GetComponent<UIWidget>().color = color;
			this.stateStunned.GetComponent<UIWidget>().color = color;
			this.stateWounded.GetComponent<UIWidget>().color = color;
			component.color = color;
			// Shows the state last passed to SwitchState, or the enum's default value for a fresh
			// entry.
			this.UpdateState();
			this.UpdateProgress(0f);
			ch.playerObject.debugStream.Listen(delegate(string val)
			{
				// Unity's null check skips the update once the label has been destroyed.
				if (this.playerName != null)
				{
					this.playerName.text = val;
				}
			}, Priority.Normal).AddTo(this.tails);
		}

		public void SwitchState(PlayerState newState)
		{
			this.currentState = newState;
			this.UpdateState();
		}

		private void UpdateState()
		{
			this.stateNormal.SetActive(this.currentState == PlayerState.Normal);
			// Adrenaline and Wounded share a single icon.
			this.stateWounded.SetActive(this.currentState == PlayerState.Adrenaline || this.currentState == PlayerState.Wounded);
			this.stateStunned.SetActive(this.currentState == PlayerState.Stunned);
			this.stateHanged.SetActive(this.currentState == PlayerState.Hanged);
			this.stateKilled.SetActive(this.currentState == PlayerState.Dead);
			this.stateEscaped.SetActive(this.currentState == PlayerState.Escaped);
			this.deathProgress.transform.parent.gameObject.SetActive(this.currentState == PlayerState.Hanged);
		}

		public void UpdateProgress(float progress)
		{
			// Shrinks the bar from the right: progress 0.25 leaves the right anchor at 0.75.
			this.deathProgress.rightAnchor.relative = 1f - progress;
		}
	}
}
