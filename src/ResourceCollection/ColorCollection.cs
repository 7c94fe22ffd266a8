/*
 * Inspector-filled color tables reached through the component on the main resource collection
 * object. Level lookups are 1-based and clamped to the ends of each list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ResourceCollection
{
    public class ColorCollection : MonoBehaviour
    {
        public static ColorCollection inst
        {
            get
            {
                return MainResourcesCollection.inst.GetComponent<ColorCollection>();
            }
        }

        public Color colorArrowGreen;
        public Color colorArrowRed;
        public Color colorArrowGray;

        public List<Color> colorsItemsLevel = new List<Color>();
        public List<Color> colorsItemsLevelRarityText = new List<Color>();
        public List<Color> colorsSkillsLevel = new List<Color>();
       
        public Color GetItemLevelColor(int lvl)
        {
            return this.GetValueFromList(this.colorsItemsLevel, lvl - 1);
        }

        public Color GetItemLevelRarityTextColor(int lvl)
        {
            return this.GetValueFromList(this.colorsItemsLevelRarityText, lvl - 1);
        }

        public Color GetSkillLevelColor(int lvl)
        {
            return this.GetValueFromList(this.colorsSkillsLevel, lvl - 1);
        }

        /// <summary>
        /// Out-of-range indexes are clamped rather than rejected. With three colors, level 0 gives
        /// index -1 and the first color, and level 7 gives index 6 and the last color. An empty
        /// list throws.
        /// </summary>
        private Color GetValueFromList(List<Color> colorList, int num)
        {
            if (num < 0)
            {
                return colorList[0];
            }

            if (num >= colorList.Count)
            {
                return colorList[colorList.Count - 1];
            }

            return colorList[num];
        }
    }
}
