/*
 * Offers two free ad-reward boxes, one giving a random item and one giving a heart, each available
 * once per 3600 seconds. Clicking a box opens a shared dialog in its closed view. The ad button
 * calls AdsController.Show; AdsSuccess marks the reward ready, rolls the item and redraws the
 * dialog in its opened view. Claiming grants the reward, stamps that box's timer in
 * StoragePlayerData, saves and refreshes. UpdateTimers runs on Init, Reset, every three seconds
 * and as the countdown callback; it compares each stamp with the current time to lock or unlock
 * the buttons and sets canLootItem and canLootHeart.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.UI.Common;
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShopNew_Boxes : MonoBehaviour
    {
        public Galvaro.Tools.GalvaroSimpleButton btnItemBox;
        public Galvaro.Tools.GalvaroSimpleButton btnHeartBox;

        public GameObject panelDialog;
        public Galvaro.Tools.GalvaroPopupAnimator popup;

        public Galvaro.Tools.GalvaroSimpleButton btnDialogShowAds;
        public Galvaro.Tools.GalvaroSimpleButton btnDialogClose;
        public Galvaro.Tools.GalvaroSimpleButton btnDialogGetReward;

        public UILabel labelDialogTitle;
        public UILabel labelDialogText;
        public GameObject dialogImageItemBoxClosed;
        public GameObject dialogImageItemBoxOpened;
        public GameObject dialogImageHeartBoxClosed;
        public GameObject dialogImageHeartBoxOpened;
        public UI2DSprite sprItem;
        public UI2DSprite sprItemFrame;
        public UI2DSprite sprItemBG;

        /// <summary>
        /// Button text colors for a box that is free and for one still counting down.
        /// </summary>
        public Color colorBlueBtnText;
        public Color colorGrayBtnText;

        /// <summary>
        /// Dialog titles and texts. The bracketed hex codes are label color markup, and {0} in the
        /// opened item text takes the rolled item's title.
        /// </summary>
        const string strTitleItem = "Загадочный ящик";
        const string strTitleHeart = "Ящик здоровья";

        const string strTextItemClosed = "[6F6F6F]Вы получите один случайный предмет после просмотра рекламного ролика";
        const string strTextItemOpened = "[6F6F6F]Вы получили предмет:[959595] {0}";
        const string strTextHeartClosed = "[6F6F6F]Вы получите ещё одну жизнь после просмотра рекламного ролика";
        const string strTextHeartOpened = "[6F6F6F]Заберите свою жизнь";
        /// <summary>
        /// Seconds left until Update's next refresh of both buttons.
        /// </summary>
        float timerUpdateTime = 3;

        /// <summary>
        /// Which box the dialog shows; AdsSuccess and the claim button branch on it.
        /// </summary>
        bool isItemReward;
        /// <summary>
        /// Set only by a rewarded ad and cleared on claim, so one ad grants at most one reward.
        /// </summary>
        bool isRewardReady;

        /// <summary>
        /// Results of the last UpdateTimers call; while false, clicking that box does nothing.
        /// </summary>
        bool canLootItem = true;
        bool canLootHeart = true;

        /// <summary>
        /// Item rolled by the last rewarded item ad and granted on claim.
        /// </summary>
        ItemData itemData;

        /// <summary>
        /// Found lazily on the root shop panel's GameObject, so this component must sit on the same
        /// object as UIShopNew.
        /// </summary>
        static UIShopNew_Boxes instValue;
        public static UIShopNew_Boxes inst
        {
            get
            {
                if (instValue == null)
                {
                    instValue = UIShopNew.instance.GetComponent<UIShopNew_Boxes>();
                }
                return instValue;
            }
        }

        void Awake()
        {
            EventDelegate.Add(btnItemBox.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);

                // A full inventory shows a tooltip instead of the dialog. The check runs before
                // the ad, not at claim time.
                if (canLootItem == true)
                {
                    if (StoragePlayerDataOperations.IsInventoryFull())
                    {
                        TooltipManager.instance.SetSpeachText(btnItemBox.gameObject, "ИНВЕНТАРЬ ЗАПОЛНЕН", 3, TooltipManager.BubbleDir.Up_HorizontalAuto);
                    }
                    else
                    {
                        ShowBoxDialog(strTitleItem, strTextItemClosed, true, false);
                    }
                }
            });

            EventDelegate.Add(btnHeartBox.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);
                if (canLootHeart == true)
                {
                    // The heart box has no capacity check before its dialog opens.
                    ShowBoxDialog(strTitleHeart, strTextHeartClosed, false, false);
                }
            });

            EventDelegate.Add(btnDialogShowAds.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);
                // The three callbacks handle a rewarded, a skipped and a failed ad, in that order.
                GameCore.Common.AdsController.Show(AdsSuccess, AdsSkiped, AdsFailed);
            });

            EventDelegate.Add(btnDialogClose.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);
                popup.Hide();
            });

            EventDelegate.Add(btnDialogGetReward.onClick, delegate ()
            {
                AudioManager.Play(AudioList.MenuClick);

                // Without a ready reward this button only hides the popup.
                if (isRewardReady == true)
                {
                    isRewardReady = false;

                    if (isItemReward)
                    {
                        if (itemData != null)
                        {
                            // The inventory key is the item name with its level appended; for
                            // example, name "Sword" at level 2 gives "Sword2".
                            StoragePlayerDataOperations.AddInventoryItem(itemData.name + itemData.level.ToString(), 1);
                        }

                        // Stamping the current time starts the 3600-second lock that UpdateTimer
                        // checks.
                        StoragePlayerData.inst.timerBoxItem = HeartEnergyRegeneration.GetLastTimeStampReal();
                    }
                    else
                    {
                        StoragePlayerData.inst.heartEnergy += 1;
                        StoragePlayerData.inst.timerBoxHeart = HeartEnergyRegeneration.GetLastTimeStampReal();
                    }
                    // Saves before refreshing; the just-claimed button then turns grey, since its
                    // elapsed time is about zero.
                    CharactersStorage.Save();
                    UpdateTimers();
                }
                popup.Hide();
            });
        }

        public void Init()
        {
            UpdateTimers();
        }

        /// <summary>
        /// Closes the dialog panel directly rather than through the popup animation, then refreshes
        /// both buttons.
        /// </summary>
        public void Reset()
        {
            panelDialog.SetActiveSafe(false);
            UpdateTimers();
        }

        void Update()
        {
            // Counts down by frame time and resets to 3, so the buttons refresh about every three
            // seconds even without a countdown callback.
            timerUpdateTime -= Time.deltaTime;
            if (timerUpdateTime <= 0)
            {
                timerUpdateTime = 3;
                UpdateTimers();
            }
        }

        void UpdateTimers()
        {
            canLootItem = UpdateTimer(btnItemBox.transform.GetComponentInChildren<UILabel>(true), StoragePlayerData.inst.timerBoxItem);
            canLootHeart = UpdateTimer(btnHeartBox.transform.GetComponentInChildren<UILabel>(true), StoragePlayerData.inst.timerBoxHeart);
        }

        /// <summary>
        /// Returns whether the box can be looted, based on seconds elapsed since lastTimerValue.
        /// Under 3600, the label gets a countdown, and the text and button go grey. Otherwise the
        /// countdown is removed and the label shows the free text in blue with the colored shader.
        /// Example: stamp 1000 and now 2800 give 1800, so the box stays locked.
        /// </summary>
        bool UpdateTimer(UILabel l, int lastTimerValue)
        {
            int time = HeartEnergyRegeneration.GetLastTimeStampReal() - lastTimerValue;
            if (time < 3600)
            {
                if (!HeartEnergyRegeneration.CheckLabelInTimerList(l))
                {
                    // Gets a 3600-second span, the stored stamp and UpdateTimers as its callback;
                    // the instance itself is not kept here.
                    HeartEnergyRegeneration.LabelTimer lt = new HeartEnergyRegeneration.LabelTimer(l, string.Empty, string.Empty, 3600, lastTimerValue, UpdateTimers);
                    lt.type = 1;
                }
                else
                {
                    HeartEnergyRegeneration.UpdateLabelInTimerList(l, lastTimerValue);
                }
                l.color = colorGrayBtnText;
                // The button sprite is the label's parent, and swapping its shader greys out the
                // whole button.
                l.transform.parent.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderGray;
                return false;
            }
            else
            {
                HeartEnergyRegeneration.RemoveLabelInTimerList(l);
                l.text = "Бесплатно";
                l.color = colorBlueBtnText;
                l.transform.parent.GetComponent<UI2DSprite>().shader = ResourceCollection.ShadersCollection.inst.shaderColored;
                return true;
            }
        }

        /// <summary>
        /// Used by both boxes. isItem picks the item or heart art, and isOpened switches from the
        /// closed view (ad and close buttons) to the opened view (claim button only). The item icon
        /// and colors are set only for an opened item box with a rolled item.
        /// </summary>
        void ShowBoxDialog(string title, string text, bool isItem, bool isOpened)
        {
            isItemReward = isItem;
            labelDialogTitle.text = title;
            labelDialogText.text = text;

            dialogImageItemBoxClosed.SetActiveSafe((isItem && !isOpened));
            dialogImageItemBoxOpened.SetActiveSafe(isItem && isOpened);
            dialogImageHeartBoxClosed.SetActiveSafe(!isItem && !isOpened);
            dialogImageHeartBoxOpened.SetActiveSafe(!isItem && isOpened);

            btnDialogShowAds.gameObject.SetActiveSafe(!isOpened);
            btnDialogClose.gameObject.SetActiveSafe(!isOpened);
            btnDialogGetReward.gameObject.SetActiveSafe(isOpened);
            if (isItem)
            {
                if (isOpened && itemData != null)
                {
                    sprItem.sprite2D = ResourceCollection.MainResourcesCollection.GetItem_Icon(itemData.id);
                    sprItemFrame.color = ResourceCollection.MainResourcesCollection.GetItem_Color(itemData.id);
                    sprItemBG.color = ResourceCollection.MainResourcesCollection.GetItem_Color(itemData.id);
                }
            }

            panelDialog.SetActiveSafe(true);
        }

        /// <summary>
        /// For the item box the item is rolled here, before the claim, so its title can appear in
        /// the opened text.
        /// </summary>
        void AdsSuccess()
        {
            isRewardReady = true;
            if (isItemReward)
            {
                itemData = CharactersStorage.GetRandomItem();
                ShowBoxDialog(strTitleItem, string.Format(strTextItemOpened, itemData.title), isItemReward, true);
            }
            else
            {
                ShowBoxDialog(strTitleHeart, strTextHeartOpened, isItemReward, true);
            }
        }
        /// <summary>
        /// A failed or skipped ad leaves the reward not ready and shows a try-later dialog; the box
        /// dialog stays in its closed view.
        /// </summary>
        void AdsFailed()
        {
            UIDialogs_Standart.inst.InitDialog("ОШИБКА ВОСПРОИЗВЕДЕНИЯ", "Попробуйте позже", null, null, null);
        }

        void AdsSkiped()
        {
            UIDialogs_Standart.inst.InitDialog("РЕКЛАМА БЫЛА ПРОПУЩЕНА", "Попробуйте позже", null, null, null);
        }
    }
}
