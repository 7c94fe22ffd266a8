/*
 * Runs the shop screen, which has five tabs: boxes, items, skills, hearts and gold. Each tab pairs
 * a folder button with a content frame. Awake wires each folder button to its Open...Folder method
 * and hands the two currency labels to player storage. Opening a tab stores it in the static
 * UIShopNew_Folders.activeFolder, which all tabs share, shows its frame through InitFrame and
 * initializes that tab's content component. The Force variants first switch the game state to
 * Shop. The back action reopens the boxes tab, then either closes the box dialog or restores the
 * game state kept in lastState.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.Common;
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShopNew : MonoBehaviour, UIRootNode
    {
        /// <summary>
        /// State the back button returns to when no box dialog is open; it is only read in this
        /// class.
        /// </summary>
        public static StateMachine.GameState lastState;

        [Header(" == Ссылки на компоненты == ", order = 1)]
        public UILabel labelHeartEnergy;
        public UILabel labelGold;

        public Galvaro.Tools.GalvaroSimpleButton btnBack;
        public UIShopNew_Folders folderBoxes;
        public UIShopNew_Folders folderItems;
        public UIShopNew_Folders folderSkills;
        public UIShopNew_Folders folderHearts;
        public UIShopNew_Folders folderGold;

        public GameObject objFrameBoxes;
        public GameObject objFrameHearts;
        public GameObject objFrameSkills;
        public GameObject objFrameGold;
        public GameObject objFrameItems;
        public GameObject objBackgroundNormal;
        public GameObject objBackgroundSlider;

        [Header(" == Спрайты == ", order = 1)]
        public UI2DSprite sprFolderActive;
        public UI2DSprite sprFolderDisactive;

        /// <summary>
        /// Looked up in the state machine's panel pool on every access rather than cached, so each
        /// tab component resolves the root panel through it.
        /// </summary>
        public static UIShopNew instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UIShopNew>();
            }
        }

        /// <summary>
        /// Reopens the boxes tab before anything else. An open box dialog is then closed and the
        /// player stays in the shop; otherwise the shop is left by restoring lastState.
        /// </summary>
        public static void BackButtonAction()
        {
            instance.Init();
            if (UIShopNew_Boxes.inst.panelDialog.activeSelf)
            {
                UIShopNew_Boxes.inst.panelDialog.SetActiveSafe(false);
            }
            else
            {
                StateMachine.State = lastState;
            }
        }

        void Awake()
        {      
            // Each folder object must carry the button component, or GetComponent returns null and
            // Awake throws when reading onClick.
            EventDelegate.Add(btnBack.onClick, delegate()
            {
                AudioManager.Play(AudioList.MenuClick);
                BackButtonAction();
            });

            EventDelegate.Add(folderBoxes.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, delegate () {
                AudioManager.Play(AudioList.MenuClick);
                OpenBoxesFolder();
            });

            EventDelegate.Add(folderSkills.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, delegate () {
                AudioManager.Play(AudioList.MenuClick);
                OpenSkillFolder();
            });

            EventDelegate.Add(folderHearts.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, delegate () {
                AudioManager.Play(AudioList.MenuClick);
                OpenHeartFolder();
            });

            EventDelegate.Add(folderGold.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, delegate () {
                AudioManager.Play(AudioList.MenuClick);
                OpenGoldFolder();
            });

            EventDelegate.Add(folderItems.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, delegate () {
                AudioManager.Play(AudioList.MenuClick);
                OpenItemsFolder();
            });
           
            // Storage writes heart energy and gold into these header labels.
            StoragePlayerData.AddHeartEnergyLabel(labelHeartEnergy);
            StoragePlayerData.AddGoldLabel(labelGold);
        }

        #region Folders
        /// <summary>
        /// Switches the game state to Shop before selecting the tab, so callers outside the shop
        /// can open it straight on a chosen tab.
        /// </summary>
        public void OpenBoxesFolderForce()
        {
            StateMachine.State = StateMachine.GameState.Shop;
            OpenBoxesFolder();
        }

        public void OpenBoxesFolder()
        {
            // Selecting the tab that is already active does nothing. So if boxes is still active
            // when the shop is reopened, Init skips UIShopNew_Boxes.Init; the three-second refresh
            // in that class still runs.
            if (UIShopNew_Folders.activeFolder != folderBoxes)
            {
                UIShopNew_Folders.activeFolder = folderBoxes;
                InitFrame(objFrameBoxes);
                UIShopNew_Boxes.inst.Init();
            }
        }

        public void OpenHeartFolderForce()
        {
            StateMachine.State = StateMachine.GameState.Shop;
            OpenHeartFolder();
        }

        public void OpenHeartFolder()
        {
            // The hearts tab has no content step here, because its buttons are wired once in
            // UIShopNew_Hearts.Awake.
            if (UIShopNew_Folders.activeFolder != folderHearts)
            {
                UIShopNew_Folders.activeFolder = folderHearts;
                InitFrame(objFrameHearts);
            }
        }

        public void OpenSkillFolderForce()
        {
            StateMachine.State = StateMachine.GameState.Shop;
            OpenSkillFolder();
        }

        public void OpenSkillFolder()
        {
            if (UIShopNew_Folders.activeFolder != folderSkills)
            {
                UIShopNew_Folders.activeFolder = folderSkills;
                InitFrame(objFrameSkills);
                UIShopNew_Skills.inst.Init();
            }
        }

        public void OpenGoldFolderForce()
        {
            StateMachine.State = StateMachine.GameState.Shop;
            OpenGoldFolder();
        }

        public void OpenGoldFolder()
        {
            if (UIShopNew_Folders.activeFolder != folderGold)
            {
                UIShopNew_Folders.activeFolder = folderGold;
                InitFrame(objFrameGold);
                UIShopNew_Gold.inst.Init();
            }
        }

        public void OpenItemsFolderForce()
        {
            StateMachine.State = StateMachine.GameState.Shop;
            OpenItemsFolder();
        }

        public void OpenItemsFolder()
        {
            if (UIShopNew_Folders.activeFolder != folderItems)
            {
                UIShopNew_Folders.activeFolder = folderItems;
                InitFrame(objFrameItems);
                // Set builds the item grid only on its first call.
                UIShopNew_Items.inst.Set();
            }
        }

        /// <summary>
        /// Always lands on the boxes tab, subject to the same no-op when boxes is already active.
        /// </summary>
        public void Init()
        {
            OpenBoxesFolder();
        }

        /// <summary>
        /// Shows only the frame equal to currentFrame. The normal background follows the boxes,
        /// gold, hearts and skills frames. Example: InitFrame(objFrameItems) hides those four, so
        /// the normal background turns off and the slider background turns on.
        /// </summary>
        void InitFrame(GameObject currentFrame)
        {
            objFrameBoxes.SetActiveSafe(objFrameBoxes == currentFrame);
            objFrameGold.SetActiveSafe(objFrameGold == currentFrame);
            objFrameHearts.SetActiveSafe(objFrameHearts == currentFrame);
            objFrameSkills.SetActiveSafe(objFrameSkills == currentFrame);
            objFrameItems.SetActiveSafe(objFrameItems == currentFrame);
            objBackgroundNormal.SetActiveSafe(objFrameBoxes.activeSelf || objFrameGold.activeSelf || objFrameHearts.activeSelf || objFrameSkills.activeSelf);
            // Reads the normal background's state just set above, so the two backgrounds end up
            // opposite.
            objBackgroundSlider.SetActiveSafe(!objBackgroundNormal.activeSelf);
        }
        #endregion
    }
}
