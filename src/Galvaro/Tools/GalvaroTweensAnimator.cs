/*
 * Static helpers that put NGUI tweeners into a known state. SetNull snaps to the start and
 * disables, SetFinish snaps to the end and disables, PlayFormStart plays forward from the start,
 * and PlayFormEnd plays in reverse from the end. Each comes as a List overload, a params-array
 * overload and a single-tweener overload, and the collection forms hand each element to the single
 * form. SetFinish, PlayFormStart and PlayFormEnd skip null tweeners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Galvaro.Tools
{
	public class GalvaroTweensAnimator : MonoBehaviour
	{
		public static void SetNull(List<UITweener> tweensAnimation)
		{
			foreach (var item in tweensAnimation)
				SetNull(item);
			
		}
		
		
		public static void SetNull(params UITweener[] tweensAnimation)
		{
			for (int i = 0; i < tweensAnimation.Length; i++)
				SetNull(tweensAnimation[i]);
		}
		
		public static void SetNull(UITweener tweensAnimation)
		{
			tweensAnimation.Sample(0f, true);
			tweensAnimation.ResetToBeginning();
			tweensAnimation.enabled = false;
		}
		
		

		public static void SetFinish(List<UITweener> tweensAnimation)
		{
			foreach (var item in tweensAnimation)
				SetFinish(item);
		}
		
		public static void SetFinish(params UITweener[] tweensAnimation)
		{
			for (int i = 0; i < tweensAnimation.Length; i++)
				SetFinish(tweensAnimation[i]);

		}
		
		public static void SetFinish(UITweener tweensAnimation)
		{
			if (tweensAnimation == null)
				return;
			// The reset comes before Sample(1f), so the last sampled state, and what stays
			// visible, is the end value.
			tweensAnimation.ResetToBeginning();
			tweensAnimation.Sample(1f, true);
			tweensAnimation.enabled = false;
		}
		


		public static void PlayFormStart(List<UITweener> tweensAnimation)
		{
			foreach (var item in tweensAnimation)
			if (item != null)
				PlayFormStart(item);
		}
		
		
		public static void PlayFormStart(params UITweener[] tweensAnimation)
		{
			for (int i = 0; i < tweensAnimation.Length; i++)
			if (tweensAnimation[i] != null)
				PlayFormStart(tweensAnimation[i]);
		}
		
		public static void PlayFormStart(UITweener tweensAnimation)
		{
			if (tweensAnimation == null)
				return;

			// Setting tweenFactor to 0 and sampling before PlayForward restarts a tween that was
			// mid-way or finished, rather than letting it continue from where it stopped.
			tweensAnimation.tweenFactor = 0f;
			tweensAnimation.Sample(0f, true);
			tweensAnimation.PlayForward();
			tweensAnimation.enabled = true;
		}
		


		public static void PlayFormEnd(List<UITweener> tweensAnimation)
		{
			foreach (var item in tweensAnimation)
			if (item != null)
				PlayFormEnd(item);
		}
		
		
		public static void PlayFormEnd(params UITweener[] tweensAnimation)
		{
			for (int i = 0; i < tweensAnimation.Length; i++)
			if (tweensAnimation[i] != null)
				PlayFormEnd(tweensAnimation[i]);
		}
		
		public static void PlayFormEnd(UITweener tweensAnimation)
		{
			if (tweensAnimation == null)
				return;
			// Starting at factor 1 and playing in reverse runs the tween back to its start.
			// GalvaroPopupAnimator's Hide callback checks for that low final factor.
			tweensAnimation.tweenFactor = 1f;
			tweensAnimation.Sample(1f, true);
			tweensAnimation.PlayReverse();
			tweensAnimation.enabled = true;
		}
	}
}
