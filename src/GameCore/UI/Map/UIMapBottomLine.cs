/*
 * Bottom HUD. Init toggles the survivor or killer widgets. While the camera watches a survivor,
 * Update drives the heartbeat sprite from that survivor's fear and swaps it for an eye icon when
 * set. UpdateHeartBeat advances the scale tween by hand and plays one beat sound per cycle.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Statistics;
using GameCore.Data;
using GameCore.UI.Map.Abilities;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class UIMapBottomLine : MonoBehaviour
	{
		/// <summary>
		/// Tween duration runs from 0.25 at full fear to 2 at no fear; amplitude likewise runs from
		/// 1.3 to 1.1.
		/// </summary>
		private const float minHeartbit = 0.25f;

		private const float maxHeartbit = 2f;

		private const float minHeartbitAmplitude = 1.3f;

		private const float maxHeartbitAmplitude = 1.1f;

		public UI2DSprite sprSurvivalHeartbit;

		public UI2DSprite sprSurvivalEye;

		public UIItems Items;

		public UISkills Skills;

		public UISkills SkillsPassive;

		public GameObject objCatchedText;

		public UIButton btnSwitch;

		private bool isHeartBeat;

		private float currentHeartFactor;

		private bool isAudioPlayd;

		public static UIMapBottomLine inst
		{
			get
			{
				return GameCore.Common.StateMachine.PanelPool.Get<UIMap>().GetComponent<UIMapBottomLine>();
			}
		}

		public void Init(bool isSurvival)
		{
			this.objCatchedText.SetActive(isSurvival);
			this.sprSurvivalHeartbit.gameObject.SetActive(isSurvival);
			this.sprSurvivalEye.gameObject.SetActive(isSurvival);
			ReactiveUI.SetActiveSafe(this.Items, isSurvival);
			if (isSurvival)
			{
				this.Items.Init();
			}
			ReactiveUI.SetActiveSafe(this.Skills, !isSurvival);
			if (!isSurvival)
			{
				this.Skills.Init();
			}
			this.SkillsPassive.InitPassive();
		}

		private void Awake()
		{
			EventDelegate.Add(this.btnSwitch.onClick, delegate
			{
				AudioManager.Play(AudioList.MenuClick);
				Level.instance.cameraController.NextPlayer();
			});
		}

		private void Update()
		{
			GameCore.Common.Game.CharController currentPlayer = Level.instance.cameraController.currentPlayer;
			if (currentPlayer != null && currentPlayer.state.role == Role.Survivor)
			{
				// Fear at or below 0.1 skips the tween and the beat update, so the heartbeat stops
				// advancing where it was.
				if (currentPlayer.state.fear.value > 0.1f)
				{
					float num = 1f - currentPlayer.state.fear.value;
					// With fear 0.6: num = 0.4, duration = 0.25 + 1.75 × 0.4 = 0.95, and amplitude
					// = 1.3 − 0.2 × 0.4 = 1.22.
					float duration = minHeartbit + (maxHeartbit - minHeartbit) * num;
					float amplitude = minHeartbitAmplitude + (maxHeartbitAmplitude - minHeartbitAmplitude) * num;
					this.sprSurvivalHeartbit.GetComponent<TweenScale>().duration = duration;
					this.sprSurvivalHeartbit.GetComponent<TweenScale>().to = Vector3.one * amplitude;
					// The beat runs up to full fear, where num is 0, but not while dead.
					this.UpdateHeartBeat(num >= 0f && currentPlayer.state.state.value != PlayerState.Dead);
				}
				// Hanged and dead are read from our own character, not from the one being watched.
				bool isHanged = Level.instance.characterController.playerObject.state.isHanged.value;
				bool dead = Level.instance.characterController.dead;
				bool isOurPlayer = currentPlayer == Level.instance.characterController;
				this.objCatchedText.SetActive(false);
				bool flag2 = false;
				bool showEye = (flag2 && (isHanged || dead)) || SettingsController.instance.playerAI;
				this.sprSurvivalHeartbit.gameObject.SetActive(!showEye);
				this.sprSurvivalEye.gameObject.SetActive(showEye);
				// The watching message is shown only when the eye is up and the camera follows
				// someone else.
				if (showEye && !isOurPlayer)
				{
					UIMapTopLine.inst.SetStatus(string.Format("Вы наблюдаете за игроком {0}", currentPlayer.state.username), 0.075f);
				}
			}
		}

		private void UpdateHeartBeat(bool isState)
		{
			// currentHeartFactor runs from 0 to 1 through one beat. When isState is false, the
			// current beat still finishes and then rests at 0.
			this.isHeartBeat = isState;
			if (this.isHeartBeat || this.currentHeartFactor != 0f)
			{
				// For example, with duration 0.95 at 60 fps each frame adds about 0.0175, so one
				// beat takes about 57 frames.
				this.currentHeartFactor += Time.deltaTime / this.sprSurvivalHeartbit.GetComponent<TweenScale>().duration;
				if (this.currentHeartFactor != 0f && this.currentHeartFactor > 1f)
				{
					if (this.isHeartBeat)
					{
						// Keeping the remainder carries the overshoot into the next beat: 1.03
						// becomes 0.03.
						this.currentHeartFactor %= 1f;
					}
					else
					{
						this.currentHeartFactor = 0f;
					}
					this.isAudioPlayd = false;
				}
				else if (!this.isAudioPlayd && this.currentHeartFactor >= 0.2f)
				{
					this.isAudioPlayd = true;
					if (this.sprSurvivalHeartbit.gameObject.activeSelf)
					{
						AudioManager.Play(AudioList.HeartBit);
						// Pitch falls as duration rises: 0.95 gives 3.29 − 1.083 ≈ 2.21.
						AudioManager.lastUsedSource.pitch = this.sprSurvivalHeartbit.GetComponent<TweenScale>().duration * -1.14f + 3.29f;
					}
				}
				this.sprSurvivalHeartbit.GetComponent<TweenScale>().Sample(this.currentHeartFactor, true);
			}
		}
	}
}
