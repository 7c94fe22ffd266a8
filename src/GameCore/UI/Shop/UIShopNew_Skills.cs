/*
 * Builds the skill shop grid. On Awake it clones the item prefab under the scroll anchor eight
 * times, four survival entries then four of the other mode, numbering the slots 0 to 7, and then
 * hides the template. Items read icon sizes and positions from the two eight-entry arrays through
 * inst, which is fetched from UIShopNew.instance on first use.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.LevelUp;
using ResourceCollection;
using Galvaro.Tools;
using Tools;
using UnityEngine;

namespace GameCore.UI.Shop
{
	public class UIShopNew_Skills : MonoBehaviour
	{
		public const int price = 100;

		private static UIShopNew_Skills instValue;
		public static UIShopNew_Skills inst
		{
			get
			{
				if(instValue == null) instValue = UIShopNew.instance.GetComponent<UIShopNew_Skills>();
				return instValue;
			}
		}
		public GameObject objSkillPrefab;
		public GameObject scrollAnchor;

		public int[] sizeOfIconImages = new int[8];
		public Vector3[] positionsOfIconImages = new Vector3[8];

		public void Init()
		{
			scrollAnchor.GetComponent<UIScrollView>().ResetPosition();
		}

		private void Awake()
		{
			int counter = 0;
			for(int i = 0; i < 4; i++)
			{
				var skillItemNewGO = NGUITools.AddChild(scrollAnchor, objSkillPrefab);
				var skillItemNew = skillItemNewGO.GetComponent<UIShopNew_SkillsItem>();
				skillItemNew.Init(counter, i, true);
				counter++;
			}

			for(int i = 0; i < 4; i++)
			{
				var skillItemNewGO = NGUITools.AddChild(scrollAnchor, objSkillPrefab);
				var skillItemNew = skillItemNewGO.GetComponent<UIShopNew_SkillsItem>();
				skillItemNew.Init(counter, i, false);
				counter++;
			}

			objSkillPrefab.SetActiveSafe(false);
		}
	}
}
