/*
 * Root HUD for a match. Set hides the main panel and reinitialises the top and bottom lines and
 * the joystick. It then shows a role-specific prompt and plays its fade, whose finish handler
 * swaps to the main panel and fades it in. Awake wires the exit and camera buttons, and TweenLight
 * replays the fadeout tween over a given duration.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Statistics;
using GameCore.Data;
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class UIMap : MonoBehaviour, UIRootNode
	{
		public GameObject panelPrepare;

		public UILabel labelPrepare;

		public GameObject panelMain;

		public Transform trAudioPointer;

		public UIButton btnExit;

		public UIButton btnCamera;

		public UIJoyStick joystick;

		public UI2DSprite flashbang;

		public TweenAlpha fadeout;

		public static bool oldCamera = true;

		public static UIMap inst
		{
			get
			{
				return GameCore.Common.StateMachine.PanelPool.Get<UIMap>();
			}
		}

		public static float GetTimerBeforeStart()
		{
			// Delay plus duration of the prompt tween; for example, 1 s + 2 s = 3 s before the
			// main panel appears.
			TweenAlpha tween = UIMap.inst.labelPrepare.transform.parent.GetComponent<TweenAlpha>();
			return tween.delay + tween.duration;
		}

		public void Set(Role plRole)
		{
			this.panelMain.SetActive(false);
			this.panelMain.GetComponent<UIPanel>().alpha = 0.02f;
			UIMapTopLine.inst.Init();
			UIMapBottomLine.inst.Init(plRole == Role.Survivor);
			GalvaroTweensAnimator.SetNull(this.fadeout);
			this.joystick.Reset();
			this.panelPrepare.SetActive(true);
			this.labelPrepare.text = ((plRole != Role.Survivor) ? "Убей всех жертв!" : "Прячься! Найди выход!");
			TweenAlpha tween = this.labelPrepare.transform.parent.GetComponent<TweenAlpha>();
			// The finish handler is added only when none exists yet, so repeated Set calls don't
			// stack copies of it.
			if (tween.onFinished.Count == 0)
			{
				EventDelegate.Add(tween.onFinished, delegate
				{
					this.panelMain.SetActive(true);
					this.panelPrepare.SetActive(false);
					GalvaroTweensAnimator.PlayFormStart(this.panelMain.GetComponent<TweenAlpha>());
				});
			}
			GalvaroTweensAnimator.PlayFormStart(tween);
		}

		private void Awake()
		{
			EventDelegate.Add(this.btnExit.onClick, delegate
			{
				// Quit is sent before the state switches to MainMenu.
				ActionManager.GameInput(ActionManager.GameAction.Quit, new object[0]);
				StateMachine.State = StateMachine.GameState.MainMenu;
			});
			EventDelegate.Add(this.btnCamera.onClick, delegate
			{
				// Only flips the static flag; other code reads it.
				UIMap.oldCamera = !UIMap.oldCamera;
			});
		}

		public void TweenLight(float duration)
		{
			this.fadeout.duration = duration;
			GalvaroTweensAnimator.PlayFormStart(this.fadeout);
		}
	}
}
