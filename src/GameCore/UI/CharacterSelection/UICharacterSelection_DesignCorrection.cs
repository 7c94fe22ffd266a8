/*
 * Every frame, shrinks two widgets on screens narrower than 1.766. The scale goes linearly from 1
 * at that ratio down to 0.56 at ratio 1. At a ratio of 1.333 this gives about 1 - 0.44 × 0.565,
 * which is 0.75.
 */
using UnityEngine;
using Galvaro.Tools;

namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection_DesignCorrection : MonoBehaviour
	{
		private const float minProportion = 1.766f;
		private const float customProportion = 1f;
		private const float customScale = 0.56f;
		
		public UIWidget wgtBottomLine;
		public UIWidget wgtStart;
		
		private void Update()
		{
			float proportion = (float) Screen.width / Screen.height;
			if (proportion >= minProportion)
			{
				wgtBottomLine.transform.localScale = wgtStart.transform.localScale = Vector3.one;
			}
			else
			{
				float scale = 1f - (1f - customScale) * (minProportion - proportion) / (minProportion - customProportion);
				wgtBottomLine.transform.localScale = wgtStart.transform.localScale = Vector3.one * scale;
			}
		}
	}
}
