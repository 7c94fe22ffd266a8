/*
 * Small NGUI helpers that run every frame: one shrinks its object uniformly on screens narrower
 * than a minimum width, one sets its x position from a sibling element and a widget's width, and
 * two force a progress bar or slider to update each frame, finding the component on first use.
 */
using UnityEngine;
using UI;

namespace Galvaro.Tools {
	public class GalvaroSmartResizer : MonoBehaviour {

		public float minWidth = 1920f;

		void Update() {
			if (GalvaroComonTool.screenWidth < minWidth) {
				// Below minWidth the scale is the width ratio, e.g. 1280 / 1920 gives 0.667; at or
				// above it the scale stays 1.
				transform.localScale = Vector3.one * GalvaroComonTool.screenWidth / minWidth;
			} else {
				transform.localScale = Vector3.one;
			}
		}

	}

	public class GalvaroSpecialAnchor : MonoBehaviour {

		public UIWidget wgtLength;
		public float divPosition;
		public Transform nextElement;

		void Update() {
			// Adding -x plus the target sets x to nextElement.x + divPosition - wgtLength.width,
			// while y and z are kept.
			transform.localPosition += Vector3.right * (-transform.localPosition.x + nextElement.localPosition.x + divPosition - wgtLength.width);
		}

	}

}

namespace Galvaro.Tools.Fixers {
	public class Galvaro_FixProgressBar : MonoBehaviour {
		
		UIProgressBar progressValue;
		
		private UIProgressBar progress {
			get {
				if(progressValue == null) {
					progressValue = GetComponent<UIProgressBar>();
				}
				return progressValue;
			}
		}
		
		
		void Update() {
			progress.ForceUpdate();
		}
	}
	
	
	public class Galvaro_FixSlider : MonoBehaviour {
		
		UISlider progressValue;
		
		private UISlider progress {
			get {
				if(progressValue == null) {
					progressValue = GetComponent<UISlider>();
				}
				return progressValue;
			}
		}
		
		
		void Update() {
			progress.ForceUpdate();
		}
	}
}
