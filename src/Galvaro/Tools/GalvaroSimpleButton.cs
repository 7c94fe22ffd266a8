/*
 * Runs NGUI event-delegate lists on click and on press-down while isEnabled is set. It skips
 * events whose UICamera.currentTouchID is -2 or -3, and drops clicks that arrive within 0.05 s of
 * the last click that ran. onPress is marked NonSerialized, so only onClick is saved with the
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Galvaro.Tools
{
	public class GalvaroSimpleButton : MonoBehaviour
	{
		[NonSerialized]
		public List<EventDelegate> onPress = new List<EventDelegate>();
		public List<EventDelegate> onClick = new List<EventDelegate>();
		public bool isEnabled = true;

		float lastTime = 0f;
		
		void OnClick () 
		{
			float time = Time.realtimeSinceStartup;
			// Ignore duplicate events
			if (time - lastTime < 0.05f) 
				return;
			
			if (isEnabled)
			if (UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
			{
				EventDelegate.Execute(onClick);
				// lastTime moves only when a click actually runs, so ignored events do not extend
				// the 0.05 s window.
				lastTime = time;
			}
		}
		
		void OnPress (bool isPressed)
		{
			if (isEnabled)
			{
				if (isPressed)
				if (UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
				{
					EventDelegate.Execute(onPress);
				}
			}
		}
	}
}
