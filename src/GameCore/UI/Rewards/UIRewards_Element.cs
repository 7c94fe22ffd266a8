/*
 * A single reward tile: it shows an icon, a value and a rank text, scales in after a delay set by
 * its position in the sequence, and shows its description as a tooltip when clicked.
 */
using GameCore.Common;

using UnityEngine;

namespace GameCore.UI.Rewards
{
    public class UIRewards_Element : MonoBehaviour
    {
        public const float duration = 0.5f;

        public const float delay = 0.4f;
        public const float startDelay = 0.4f;


        public UI2DSprite sprIcon;
        public UILabel labelValue;
        public UILabel rankValue;

        string thisDescription;


        /// <summary>
        /// Formats a count. With forceX false and a value below 2 the value text is blank;
        /// otherwise it reads "x" plus the value, so 3 gives "x3".
        /// </summary>
        public void Init(int iconNum, int valueX, string description, int stepNum, bool forceX = true)
        {
            if (valueX < 2 && !forceX)
            {
                Init(iconNum, string.Empty, string.Empty, description, stepNum);
            }
            else
            {
                Init(iconNum, "x" + valueX, string.Empty, description, stepNum);
            }
        }

        public void Init(int iconNum, string valueText, string rankText, string description, int stepNum)
        {
            ReactiveUI.SetActiveSafe(gameObject, true);

            sprIcon.sprite2D    = ResourceCollection.MainResourcesCollection.GetReward_Icon(iconNum);
            labelValue.text     = valueText;
            rankValue.text      = rankText;

            TweenScale tw = gameObject.GetComponent<TweenScale>();

            if (tw != null)
            {
                Galvaro.Tools.GalvaroTweensAnimator.SetNull(tw);

                // Tile k starts at 0.4 + 0.4k seconds, so tile 2 starts at 1.2 s.
                tw.delay    = startDelay + delay * stepNum;
                tw.duration = duration;

                Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(tw);
            }

            thisDescription = description;

            // Tiles are reused across showings, so the click listener is added only when none is
            // registered yet.
            if (GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick.Count == 0)
            {
                EventDelegate.Add(GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () => OnPressFrame());
            }
        }

        public void SetNull()
        {
            ReactiveUI.SetActiveSafe(gameObject, false);
        }

        private void OnPressFrame()
        {
            TooltipManager.instance.SetSpeachText(gameObject, thisDescription, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 75);
        }
    }
}
