/*
 * Sells heart energy on two buttons: one heart for 20 and five for 100. Awake wires both through
 * InitButton. A click that passes VerifyPayment adds the hearts and plays a floating "+N" label
 * taken from a pool, moved by a position tween and faded by an alpha tween.
 */
using GameCore.Common;
using Galvaro.Tools;
using Prime31;
using UnityEngine;
using GameCore.Common.AudioSystem;
using GameCore.Data;

namespace GameCore.UI.Shop
{
    public class UIShopNew_Hearts : MonoBehaviour
    {
        /// <summary>
        /// Amounts passed to VerifyPayment for one heart and for five.
        /// </summary>
        const int PriceOne = 20;
        const int PriceFive = 100;

        public Galvaro.Tools.GalvaroSimpleButton btnBuyOne;
        public Galvaro.Tools.GalvaroSimpleButton btnBuyFive;
        public Galvaro.Tools.SimpleObjectPool numericAnimation;

        static UIShopNew_Hearts instValue;
        public static UIShopNew_Hearts inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIShopNew.instance.GetComponent<UIShopNew_Hearts>();
                }
                return instValue;
            }
        }

        void Awake()
        {
            InitButton(btnBuyOne, PriceOne, 1);
            InitButton(btnBuyFive, PriceFive, 5);
        }

        /// <summary>
        /// Writes the price into the button label, replaces any earlier handlers and captures price
        /// and hearts in the closure.
        /// </summary>
        void InitButton(Galvaro.Tools.GalvaroSimpleButton btn, int price, int hearts)
        {
            btn.GetComponentInChildren<UILabel>(true).text = "" + price;
            btn.onClick.Clear();
            EventDelegate.Add(btn.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);
                if (StoragePlayerDataOperations.VerifyPayment(price) == true)
                {
                    // Adds the hearts directly; no save call follows here.
                    StoragePlayerData.inst.heartEnergy += hearts; 
                    GameObject obj = numericAnimation.GetObject();
                    obj.GetComponent<UILabel>().text = "+" + hearts.ToString();
                    // Places the label at the button's position plus its parent's offset.
                    obj.transform.localPosition = btn.transform.localPosition + btn.transform.parent.localPosition;
                    TweenPosition tp = obj.GetComponent<TweenPosition>();
                    if (tp != null)
                    {
                        // Starts 50 up and 40 left of the button and rises another 250. Example: a
                        // label placed at (100,0) tweens from (60,50) to (60,300).
                        tp.from = obj.transform.localPosition + Vector3.up * 50 + Vector3.right * -40;
                        tp.to = tp.from + Vector3.up * 250;
                        // Pooled labels are reused, so the handler that hides the label is added
                        // only the first time this object is used.
                        if (tp.onFinished.Count == 0)
                        {
                            EventDelegate.Add(tp.onFinished,
                                delegate ()
                                {
                                    obj.SetActiveSafe(false);
                                });
                        }
                        GalvaroTweensAnimator.PlayFormStart(tp);
                    }
                    TweenAlpha ta = obj.GetComponent<TweenAlpha>();
                    if (ta != null)
                    {
                        GalvaroTweensAnimator.PlayFormStart(ta);
                    }
                }
            });
        }
    }
}
