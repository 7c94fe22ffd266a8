/*
 * Shows one timed status-effect row per effect type on the map UI, each with an icon, caption,
 * tint and a draining progress bar. Show either hides a type's row, when time is zero or less, or
 * gives the type a row, reusing an inactive element before cloning the prefab template, and then
 * writes the timing fields that UIMapEffectsIcons_Element.Update turns into the bar's fill. Shown
 * rows live in dictOfElements, and every Show restacks them downward from the template's position.
 * Disabling this component hides every element it has made and forgets which type owns which row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameCore.UI.Map
{
    public class UIMapEffectsIcons : MonoBehaviour
    {

        public enum EffectType
        {
            Poison,
            EnergyDrink,
            Stun
        }

        static UIMapEffectsIcons instValue;
        /// <summary>
        /// Looked up on UIMap.inst's GameObject on first access, then cached for later calls.
        /// </summary>
        public static UIMapEffectsIcons inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIMap.inst.GetComponent<UIMapEffectsIcons>();
                }
                return instValue;
            }
        }


        /// <summary>
        /// Template row: Awake hides it, clones are added under its parent, and its localPosition
        /// is where the first row sits.
        /// </summary>
        public UIMapEffectsIcons_Element prefab;

        [Header(" == Спрайты эффектов == ", order = 1)]
        public Sprite sprPoison;

        public Sprite sprEnergyDrink;

        public Sprite sprStun;

        [Header(" == Цвета эффектов == ", order = 1)]
        public Color colorPoison;

        public Color colorEnergyDrink;

        public Color colorStun;

        /// <summary>
        /// Unknown enum values fall through to null here and to white in getColorByState.
        /// </summary>
        private Sprite getSpriteByState(EffectType ttype)
        {
            switch (ttype)
            {
                case EffectType.EnergyDrink:
                    return sprEnergyDrink;
                case EffectType.Poison:
                    return sprPoison;
                case EffectType.Stun:
                    return sprStun;
            }
            return null;
        }

        private Color getColorByState(EffectType ttype)
        {
            switch (ttype)
            {
                case EffectType.EnergyDrink:
                    return colorEnergyDrink;
                case EffectType.Poison:
                    return colorPoison;
                case EffectType.Stun:
                    return colorStun;
            }
            return Color.white;
        }


        /// <summary>
        /// dictOfElements holds only the rows on show; allElements is the pool of every created
        /// row, and a row counts as free when its GameObject is inactive.
        /// </summary>
        Dictionary<EffectType, UIMapEffectsIcons_Element> dictOfElements = new Dictionary<EffectType, UIMapEffectsIcons_Element>();
        List<UIMapEffectsIcons_Element> allElements = new List<UIMapEffectsIcons_Element>();

        /// <summary>
        /// Guarded by isAwaked because Show calls Awake itself, so it can run before Unity does and
        /// then again from Unity.
        /// </summary>
        bool isAwaked;
        void Awake()
        {
            if (isAwaked) return;
            isAwaked = true;

            ReactiveUI.SetActiveSafe(prefab.gameObject, false);
        }

        static Dictionary<EffectType, string> dictOfTexts = new Dictionary<EffectType, string>{
            {EffectType.Poison, "Замедление"},
            {EffectType.EnergyDrink, "Ускорение"},
            {EffectType.Stun, "Оглушение"},
        };
        public void Show(EffectType etype, float time)
        {
            Awake();

            // Zero or negative time hides the type's row; the row stays in allElements for reuse.
            if (time <= 0f)
            {
                if (dictOfElements.ContainsKey(etype))
                {
                    ReactiveUI.SetActiveSafe(dictOfElements[etype].gameObject, false);

                    dictOfElements.Remove(etype);
                }
            }
            else
            {
                if (!dictOfElements.ContainsKey(etype))
                {
                    UIMapEffectsIcons_Element elem = null;

                    // Takes the first inactive pooled row, and clones the template only when none
                    // is free.
                    foreach (var it in allElements)
                    {
                        if (!it.gameObject.activeSelf)
                        {
                            elem = it;
                            break;
                        }
                    }

                    if (elem == null)
                        elem = NGUITools.AddChild(prefab.transform.parent.gameObject, prefab.gameObject).GetComponent<UIMapEffectsIcons_Element>();

                    dictOfElements.Add(etype, elem);
                    allElements.Add(elem);
                }

                // Restarts the timer only when the row is fresh (maxTime is zeroed when a row is
                // disabled) or the new time is longer than the current maxTime; a shorter time
                // keeps maxTime and only moves startTime below.
                if ((dictOfElements[etype].maxTime == 0) || (dictOfElements[etype].maxTime < time))
                {
                    // если уже присутствует эффект - учитываем таймер
                    dictOfElements[etype].currentTime =
                        dictOfElements[etype].maxTime =
                            time;
                    dictOfElements[etype].startTime = Time.realtimeSinceStartup;

                    // перезапуск прогрессбара
                    dictOfElements[etype].progressBar.fillAmount = 1f;
                }

                // Sets startTime so that the element's Update computes maxTime - (now - startTime)
                // = time remaining; e.g. maxTime 10 and time 4 gives startTime = now - 6, so the
                // bar shows 4/10 = 0.4 full.
                dictOfElements[etype].startTime = Time.realtimeSinceStartup - dictOfElements[etype].maxTime + time;

                dictOfElements[etype].labelText.text = dictOfTexts[etype];

                ReactiveUI.SetActiveSafe(dictOfElements[etype].gameObject, true);
                {
                    var tcolor = getColorByState(etype);

                    dictOfElements[etype].progressBar.color = 
                        dictOfElements[etype].labelText.color = 
                            tcolor;

                    dictOfElements[etype].sprIco.sprite2D = getSpriteByState(etype);
                }
            }

            Reposition();
        }

        /// <summary>
        /// Stacks shown rows in dictionary enumeration order, 65 units apart below the template;
        /// the third row sits 130 units down.
        /// </summary>
        void Reposition()
        {
            float tmulti = 0f;

            foreach (var it in dictOfElements.Keys.ToList())
            {
                dictOfElements[it].transform.localPosition = prefab.transform.localPosition - Vector3.up * tmulti * 65f;

                tmulti++;
            }

        }

        /// <summary>
        /// Hiding each row also runs its own OnDisable, which zeroes maxTime, so the next Show for
        /// any type restarts from a full bar.
        /// </summary>
        void OnDisable()
        {
            foreach (var it in allElements)
            {
                ReactiveUI.SetActiveSafe(it.gameObject, false);
            }

            dictOfElements.Clear();
        }
    }
}
