/*
 * Shows a "+value" experience popup above the local player's character, using a pooled label with
 * position and alpha tweens. It does nothing when there is no local character controller or when
 * the value is zero or negative. The label is placed with UIFollowTarget.GetActualPosition, offset
 * by fixed amounts, and rises 250 units before its position tween hides it.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
    public class UIMapNumericAnimationExp : MonoBehaviour {
        static UIMapNumericAnimationExp instValue;
        public static UIMapNumericAnimationExp inst {
            get {
                if (instValue==null) {
                    instValue = UIMap.inst.GetComponent<UIMapNumericAnimationExp>();
                }
                return instValue;
            }
        }

        public SimpleObjectPool pool;

        /// <summary>
        /// Fixed offsets from the character's screen position: 210 units up and 40 units to the
        /// left.
        /// </summary>
        private float upValue = 210f;
        private float rightValue = -40f;

        public void Init(int value) {

            if (GameCore.Common.Game.CharController.ourCharController==null) {
                return;
            }
            
            if (value<=0) {
                return;
            }

            var obj = pool.GetObject();

            var tlabel = obj.GetComponent<UILabel>();
            
            tlabel.text = "+"+value.ToString();

            // Refreshes the label's NGUI text state right after the text changes, before it is
            // positioned.
            tlabel.UpdateNGUIText();

            obj.transform.localPosition = GameCore.UI.Common.Gizmos.UIFollowTarget.GetActualPosition(GameCore.Common.Game.CharController.ourCharController.transform, obj.transform);

            var tpos = obj.GetComponent<TweenPosition>();

            if (tpos != null)
            {
                tpos.from = obj.transform.localPosition
                            + Vector3.up * upValue
                            + Vector3.right * rightValue;

                tpos.to = tpos.from + Vector3.up * 250f;

                // Pooled labels keep their tween, so the hide callback is only added once.
                if (tpos.onFinished.Count == 0)
                {
                    EventDelegate.Add(tpos.onFinished, delegate
                    {
                        ReactiveUI.SetActiveSafe(obj, false);
                    });
                }

                GalvaroTweensAnimator.PlayFormStart(tpos);
            }

            var t = obj.GetComponent<TweenAlpha>();

            if (t != null)
            {
                GalvaroTweensAnimator.PlayFormStart(t);
            }
        }

    }
}
