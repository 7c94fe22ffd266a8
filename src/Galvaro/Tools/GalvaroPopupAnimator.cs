/*
 * Plays a scale-and-fade pop-in whenever the object is enabled and a reverse pop-out on Hide. It
 * can fade a dark background widget at the same time. Awake adds and configures the TweenScale,
 * the TweenAlpha and the optional background TweenAlpha. The isAwaked guard means that setup runs
 * once, even though OnEnable and Hide both call Awake first. When the reverse play finishes, a
 * callback deactivates objDeactivateOnHide, or this object if that is null.
 */
using UnityEngine;

namespace Galvaro.Tools
{
	public class GalvaroPopupAnimator : MonoBehaviour
	{
		private const float duration = 0.2f;
		private const float darkAlphaValue = 0.94f;
		
		public UIWidget wgtDarkAlphaBackground;
		public GameObject objDeactivateOnHide;
		public float darkMultiplyer = 1f;
		
		TweenScale TS = null;
		TweenAlpha TA;
		
		TweenAlpha TA_background;
		
		bool isAwaked = false;
		
		void Awake()
		{
			if (isAwaked)
				return;
			
			isAwaked = true;
			
			if (TS == null)
			{
				TS = NGUITools.AddMissingComponent<TweenScale>(gameObject);
				TA = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
				
				
				TS.from = Vector3.zero;
				TS.to = Vector3.one;
				TS.duration = duration;
				TS.animationCurve = ResourceCollection.TweensCollection.inst.curveJump;
				
				TA.from = 0f;
				TA.to = 1f;
				TA.duration = duration;
				TA.animationCurve = ResourceCollection.TweensCollection.inst.semiWave;
				
				if (wgtDarkAlphaBackground != null)
				{
					TA_background = NGUITools.AddMissingComponent<TweenAlpha>(wgtDarkAlphaBackground.gameObject);
					TA_background.from = 0f;
					// The background fades to 0.94 times darkMultiplyer; a multiplier of 0.5 gives
					// 0.47.
					TA_background.to = darkAlphaValue * darkMultiplyer;
					TA_background.duration = duration;
					TA_background.animationCurve = ResourceCollection.TweensCollection.inst.semiWave;
				}
			}
		}
		
		void OnEnable()
		{
			Awake();
			
			// Clearing onFinished drops any Hide callback left over from an earlier close before
			// the pop-in starts.
			TS.onFinished.Clear();
			GalvaroTweensAnimator.PlayFormStart(TS, TA, TA_background);
		}
		
		public void Hide()
		{
			Awake();
			
			// While the scale tween is enabled, that is during a pop-in or pop-out, Hide returns
			// without doing anything.
			if (TS.enabled)
				return;
			
			GalvaroTweensAnimator.PlayFormEnd(TS, TA, TA_background);
			
			TS.onFinished.Clear();
			EventDelegate.Add(TS.onFinished, delegate 
			{
				// onFinished also fires at the end of forward play. Only a factor near 0, the end
				// of reverse play, triggers deactivation.
				if (TS.tweenFactor < 0.1f)
				{
					if (objDeactivateOnHide == null)
						ReactiveUI.SetActiveSafe(gameObject, false);
					else
						ReactiveUI.SetActiveSafe(objDeactivateOnHide, false);
				
					TS.onFinished.Clear();
					return;
				}
			});
		}
	}
}
