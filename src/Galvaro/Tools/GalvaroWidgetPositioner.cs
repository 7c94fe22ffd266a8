/*
 * Lays the listed widgets out in a horizontal row centred on x = 0, separated by spaces, with each
 * widget pivoted at its left edge. The layout runs on enable, and again in the next Update after
 * ForceUpdate is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Galvaro.Tools
{
	public class GalvaroWidgetPositioner : MonoBehaviour 
	{
		public List<UIWidget> listOfWidgets = new List<UIWidget>();
		public float spaces = 0f;

		bool isNeedUpdate = false;

		void OnEnable()
		{
			float fullDistance = 0f;
			float currentPosition = 0f;
			foreach (UIWidget item in listOfWidgets) 
			{
				// A gap is counted only between widgets. For example, widths 100 and 50 with
				// spaces of 10 total 160, so the left edges land at -80 and 30.
				if (fullDistance > 0f)
					fullDistance += spaces;

				item.pivot = UIWidget.Pivot.Left;
				fullDistance += item.width;
			}

			currentPosition -= fullDistance * 0.5f;

			foreach (UIWidget item in listOfWidgets) 
			{
				// Only x is replaced; y and z keep their current values.
				item.transform.localPosition += Vector3.right * (-item.transform.localPosition.x + currentPosition);
				currentPosition += item.width + spaces;
			}

			isNeedUpdate = false;
		}

		void Update()
		{
			if (isNeedUpdate)
				OnEnable();
		}

		public void ForceUpdate()
		{
			isNeedUpdate = true;
		}
	}
}
