/*
 * Builds the main menu: on Awake it formats the version label, wires every menu button to its
 * sound and target panel, locks the two unreleased modes and hands the gold and heart-energy
 * labels to StoragePlayerData. OnEnable refreshes the gold text each time the menu is shown. The
 * Spawn overloads set LobbyController.currentUser before starting the game through StateMachine,
 * and SetButtonEnableStatus switches a button between its normal and locked looks using sibling
 * objects under the button's parent.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.MainMenu
{
    using GameCore.Common.Lobby;

    public class UIMainMenu : MonoBehaviour, UIRootNode
    {
        /// <summary>
        /// Looked up in the panel pool on every access rather than cached, so it always returns
        /// whatever instance the pool currently holds.
        /// </summary>
        public static UIMainMenu instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UIMainMenu>();
            }
        }

        public UIButton exitButton;
        public UIButton settingsButton;
        public UIButton playManiacButton;
        public UIButton playSurvivorButton;
        public UIButton playWithFriendsButton;
        public UIButton joinClanButton;

        public GalvaroSimpleButton btnResetSaveFile;
        public UILabel labelMoney;
        public UILabel labelHeartEnergy;
        
        public GalvaroSimpleButton btnGoToShop;

        public UILabel labelVersion;

        public static void ShowQuiteDialog()
        {
            // When the menu and the settings panel are both open, the back action closes settings
            // instead of opening the exit confirmation.
            if (instance.gameObject.activeSelf && UISettings.instance.gameObject.activeSelf)
            {
                UISettings.BackButtonAction();
                return;
            }

            // The dialog's second button quits the application; the first has no callback and only
            // closes the dialog.
            UIDialogs_Standart.inst.InitDialog("ВЫХОД", "Вы уверены, что хотите выйти из игры?", "Нет", null, "Да", () =>
            {
                Application.Quit();
            });
        }

        private void Awake()
        {
            int versionCode = ActionManager.Instance.VersionCode;

            // The version code packs the major part in the hundreds and the minor part in the last
            // two digits, e.g. 1205 gives "12." here and 5 below.
            string finalV = (versionCode / 100).ToString() + ".";
            versionCode = versionCode % 100;

            // The minor part is padded to two digits: 5 becomes "05" (giving "v 12.05"), while 34
            // stays "34".
            if (versionCode > 9)
            {
                finalV += versionCode.ToString();
            }
            else
            {
                finalV += "0" + versionCode.ToString();
            }

            labelVersion.text = "v " + finalV + ActionManager.Instance.VersionPostfix;

            // Non-release builds are marked in the label text and drawn at half opacity.
            if (!ActionManager.Instance.isReleaseVersion)
            {
                labelVersion.text += " (TEST)";
                labelVersion.alpha = 0.5f;
            }

            exitButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play(AudioList.MenuClick);

                ShowQuiteDialog();
            }));

            settingsButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play(AudioList.MenuClick);
                UISettings.instance.Init();

            }));

            playManiacButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play(AudioList.MenuClick);
                // The flag passed to the selection screen is true for the maniac button and false
                // for the survivor button.
                UICharacterSelection.instance.InitScreen(true);
            }));

            playSurvivorButton.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play(AudioList.MenuClick);
                UICharacterSelection.instance.InitScreen(false);
            }));

            playWithFriendsButton.onClick.Add(new EventDelegate(() =>
            {
            }));

            joinClanButton.onClick.Add(new EventDelegate(() =>
            {
            }));

            EventDelegate.Add(btnResetSaveFile.onClick, () =>
            {
                AudioManager.Play(AudioList.MenuClick);

                // Rewrites the save file, then confirms it with a two-second tooltip placed 60
                // units above the reset button.
                CharactersStorage.ForceRewriteSaveFile();
                TooltipManager.instance.SetSpeachText(btnResetSaveFile.gameObject, "Файл сохранения сброшен", 2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 60f);
            });

            btnGoToShop.onClick.Add(new EventDelegate(() =>
            {
                AudioManager.Play(AudioList.MenuClick);
                // The shop is initialised before the gold folder is opened, so the folder opens on
                // a ready panel.
                UIShopNew.instance.Init();
                UIShopNew.instance.OpenGoldFolderForce();
            }));

            // Both buttons start locked; a tap on their Lock overlay plays the error sound and
            // shows the given message.
            SetButtonEnableStatus(playWithFriendsButton, false, "Игра с друзьями будет доступна в следующих обновлениях");
            SetButtonEnableStatus(joinClanButton, false, "Кланы будут доступны в следующих обновлениях");

            StoragePlayerData.AddHeartEnergyLabel(labelHeartEnergy);
            StoragePlayerData.AddGoldLabel(labelMoney);
        }

        private void OnEnable()
        {
            // Read on every enable, so the gold shown is current whenever the menu comes back into
            // view.
            labelMoney.text = StoragePlayerData.inst.gold.ToString();
        }

        public static Color colorEnabled = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Tint applied to both the sprite and the label of a locked button.
        /// </summary>
        public static Color colorDisabled = new Color(0.37f, 0.37f, 0.37f, 1f);

        /// <summary>
        /// Creates a local, non-AI user named for the player with the chosen role, makes it the
        /// current user, sends a lobby Join with it, and only then starts the game.
        /// </summary>
        public void Spawn(Role role)
        {
            UserData newUser = new UserData();
            newUser.username = "Вы";
            newUser.role = role;
            newUser.ai = false;

            LobbyController.currentUser = newUser;

            ActionManager.LobbyInput(ActionManager.LobbyAction.Join, newUser);

            StateMachine.Instance.InitGame();
        }

        /// <summary>
        /// Uses the given user as is, without sending a lobby Join, before starting the game.
        /// </summary>
        public void Spawn(UserData userData)
        {
            LobbyController.currentUser = userData;
            
            StateMachine.Instance.InitGame();
        }

        private void Spawn()
        {
            // Starts the game with no current user set.
            LobbyController.currentUser = null;

            StateMachine.Instance.InitGame();
        }

        private void SetButtonEnableStatus(UIButton btn, bool isActive)
        {
            SetButtonEnableStatus(btn, isActive, null);
        }

        /// <summary>
        /// Expects the button's parent to contain children named "Label" and "Lock"; Transform.Find
        /// returns null when a name is missing, and the next call then throws. The message is shown
        /// only in the locked state.
        /// </summary>
        private void SetButtonEnableStatus(UIButton btn, bool isActive, string denyMessage)
        {
            if (isActive)
            {
                btn.GetComponent<UI2DSprite>().color = Color.white;
                btn.transform.parent.Find("Label").GetComponent<UILabel>().color = Color.white;
            }
            else
            {
                GalvaroSimpleButton lockButton = btn.transform.parent.Find("Lock").GetComponent<GalvaroSimpleButton>();
                // Cleared first, so calling this again on the same button replaces the tooltip
                // handler instead of adding a second one.
                lockButton.onClick.Clear();
                lockButton.onClick.Add(new EventDelegate(() =>
                {
                    AudioManager.Play(AudioList.MenuClickError);

                    // The tooltip is anchored to the label, 200 units up, and lasts two seconds.
                    TooltipManager.instance.SetSpeachText(btn.transform.parent.Find("Label").gameObject, denyMessage, 2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 200f);
                }));


                btn.GetComponent<UI2DSprite>().color = colorDisabled;
                btn.transform.parent.Find("Label").GetComponent<UILabel>().color = colorDisabled;
            }

            // Disabling the UIButton component stops its clicks, while the Lock object shown on
            // top receives the taps instead.
            btn.enabled = isActive;
            btn.transform.parent.Find("Lock").gameObject.SetActive(!isActive);
        }




        public void OnAdShow() {
            // Every argument passed to the ads call is null.
            AdsController.Show(null, null, null);
        }



    }
}
