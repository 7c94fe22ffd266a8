/*
 * Moves the object around a closed loop of local positions at constant speed, completing one lap
 * every duration seconds. OnEnable turns the segment lengths into cumulative fractions of the
 * loop's perimeter, one per point, with the closing segment ending at 1. Update advances
 * tweenFactor, finds the segment whose end fraction first reaches it, and lerps across that
 * segment. The last segment runs back to the first point. Fewer than two positions leave the
 * fraction list empty, so the object stays put.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Galvaro.Tools
{
	public class GalvaroTweenPath : MonoBehaviour
	{
		public enum AnimType{Circle}
		public AnimType anim;
		public List<Vector3> listOfPositions = new List<Vector3>();
		public float duration = 1f;
		public float tweenFactor;

		private List<float> listOfFactorPoints = new List<float>();

		void OnEnable()
		{
			listOfFactorPoints.Clear();
			if (listOfPositions.Count <= 1)
				return;

			float lenght = 0;
			for (int i=1; i<listOfPositions.Count; i++)
				lenght += Vector3.Distance (listOfPositions[i - 1], listOfPositions[i]);
			
			// The closing segment from the last point back to the first is part of the length, so
			// the path is a loop.
			lenght += Vector3.Distance (listOfPositions[listOfPositions.Count - 1], listOfPositions[0]);

			float runningFactor = 0f;
			for (int i=1; i<listOfPositions.Count; i++) 
			{
				runningFactor += Vector3.Distance (listOfPositions [i - 1], listOfPositions [i]) / lenght;
				listOfFactorPoints.Add (runningFactor);
			}
			listOfFactorPoints.Add (1f);
			
		}

		void Update () 
		{
			if (listOfFactorPoints.Count <= 0)
				return;

			// Values above 1 wrap modulo 1. Exactly 1 is kept and lands at the end of the closing
			// segment, which is the first point.
			tweenFactor += Time.deltaTime / duration;
			if (tweenFactor > 1)
				tweenFactor %= 1f;

			int index;
			float positionFactor = 0f;
			for (index=0; index < listOfFactorPoints.Count; index++) 
			{
				if (tweenFactor <= listOfFactorPoints[index])
				{
					if (index == 0)
						positionFactor = listOfFactorPoints[0];
					else
						positionFactor = listOfFactorPoints[index] - listOfFactorPoints[index - 1];

					// positionFactor is the share of the segment still left, so 1 - positionFactor
					// is the progress along it. Example: a unit square gives fractions 0.25, 0.5,
					// 0.75 and 1. At 0.6 the index is 2, the segment length is 0.25, and
					// positionFactor is 0.6, so the object sits 40% of the way from point 2 to
					// point 3.
					positionFactor = (listOfFactorPoints[index] - tweenFactor)	/	positionFactor;
					break;
				}
			}

			if (index >= listOfFactorPoints.Count - 1)
				transform.localPosition = Vector3.Lerp (listOfPositions [index], listOfPositions [0],	1f - positionFactor);
			else
				transform.localPosition = Vector3.Lerp (listOfPositions [index], listOfPositions [index + 1],	1f - positionFactor);
		}
	}
}
