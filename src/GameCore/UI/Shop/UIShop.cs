/*
 * Shop panel that lists purchasable gold packs. Products in listOfProducts fill the fixed element
 * frames in order, and any leftover frames are hidden. While the list is empty, the wait anchor
 * shows instead of the frames. The update button asks PurchaseDataCollector for data, and the
 * background button hides the panel.
 */
using System.Collections.Generic;

using GameCore.Common;
using GameCore.Common.AudioSystem;
using static GameCore.Common.StateMachine;
using GameCore.UI.Common;

using MiniJSON;

using Prime31;

using Galvaro.Tools;

using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShop : MonoBehaviour, UIRootNode
    {
        public static UIShop instance { get { return StateMachine.PanelPool.Get<UIShop>(); } }

        private static EventDelegate.Callback dhd;


        public GalvaroPopupAnimator mainPanel;

        public GalvaroSimpleButton btnBackground;
        public GalvaroSimpleButton btnUpdate;

        public List<UIShop_Element> elements;

        public GameObject objFramesList;
        public GameObject objWaitAnchor;

        /// <summary>
        /// Parsed from one JSON product entry; all fields stay strings, and price joins amount and
        /// currency with a space.
        /// </summary>
        public class ProductDataShop
        {
            public string id;
            public string price;
            public string goldCount;

            public ProductDataShop(MiniJSON.JSONObject response)
            {
                id          = response.GetString("id");
                price       = response.GetString("price") + " " + response.GetString("currency");
                goldCount   = response.GetString("gold");
            }
        }

        public List<ProductDataShop> listOfProducts = new List<ProductDataShop>();



        public void Init()
        {
            ReactiveUI.SetActiveSafe(gameObject, true);

            UpdateVisiability();
        }

        /// <summary>
        /// Products beyond the number of frames are not shown; frames beyond the product count get
        /// null and hide themselves.
        /// </summary>
        public void UpdateVisiability()
        {
            ReactiveUI.SetActiveSafe(objFramesList, listOfProducts.Count > 0);
            // Reads activeSelf just set on the line above, so these two lines must stay in this
            // order.
            ReactiveUI.SetActiveSafe(objWaitAnchor, !objFramesList.activeSelf);


            for (int i=0; i<elements.Count; i++)
            {
                if (listOfProducts.Count > i)
                {
                    elements[i].Init(listOfProducts[i]);
                }
                else
                {
                    elements[i].Init(null);
                }
            }
        }

        public void Hide()
        {
            mainPanel.Hide();
        }


        void Awake()
        {
            EventDelegate.Add(btnBackground.onClick, () =>
                {
                    AudioManager.Play(AudioList.WindowOpenWind);

                    Hide();
                }
            );

            EventDelegate.Add(btnUpdate.onClick, () =>
                {
                    AudioManager.Play(AudioList.MenuClick);
                    
                    PurchaseDataCollector.CollectDataStatic();
                }
            );
        }
    }
}
