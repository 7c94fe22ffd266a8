/*
 * Spawns a floating number label from a pool at a target's local position, green-tinted and
 * prefixed with "+" when isGood and using the bad colour otherwise, then plays its position and
 * alpha tweens from the start. The position tween hides the label when it finishes. Labels come
 * from SimpleObjectPool, so the same GameObject can be handed out again.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
    public class UIMapNumericAnimation : MonoBehaviour
    {
        static UIMapNumericAnimation instValue;
        public static UIMapNumericAnimation inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIMap.inst.GetComponent<UIMapNumericAnimation>();
                }
                return instValue;
            }
        }

        public SimpleObjectPool pool;

        public Color
            colorGood,
            colorBad;

        public void Init(string text, int size, Transform target, bool isGood)
        {
            var obj = pool.GetObject();

            var tlabel = obj.GetComponent<UILabel>();

            if (isGood)
            {
                tlabel.text = "+"+text;
                tlabel.color = colorGood;
            }
            else
            {
                tlabel.text = text;
                tlabel.color = colorBad;
            }

            tlabel.fontSize = size;
            
            // The target's local coordinates are copied as they are, so they only line up when the
            // label and target share a parent space.
            obj.transform.localPosition = target.localPosition;

            var tpos = obj.GetComponent<TweenPosition>();

            if (tpos != null)
            {
                // Starts 100 units above the target with random jitter of up to ±25 vertically and
                // ±50 horizontally; e.g. Random.value 0.2 gives (0.5 - 0.2) * 50 = 15 extra units
                // up. The label then rises 250 units.
                tpos.from = obj.transform.localPosition
                    + Vector3.up * (0.5f - Random.value) * 50f
                    + Vector3.right * (0.5f - Random.value) * 100f + Vector3.up * 100f;

                tpos.to = tpos.from + Vector3.up * 250f;

                // Pooled labels keep their tween, so the hide callback is added only the first
                // time to avoid stacking duplicate handlers.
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
