/*
 * Runs the settings popup: audio sliders, a cancel button, a save-and-close button, and a block of
 * admin toggles and cheats. Each static toggle property reads its value from PlayerPrefs or
 * SettingsController; setting it writes the value back and redraws the matching checkbox label,
 * which fetches the panel from the pool. Init, called on open, saves the current volumes so the
 * cancel path can restore them, and syncs every checkbox with the stored settings. The sliders
 * change the volume live while being dragged.
 */
using GameCore.Common;
using GameCore.Data;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;
using GameCore.Enums;

namespace GameCore.UI.Common
{
    public class UISettings : MonoBehaviour, UIRootNode
    {
        public static UISettings instance { get { return GameCore.Common.StateMachine.PanelPool.Get<UISettings>(); } }
        public static bool isShowAdmin
        {
            // Defaults to 1, so the admin elements are shown until the player turns them off.
            get { return PlayerPrefs.GetInt("isShowAdmin", 1) == 1; }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetInt("isShowAdmin", 1);
                    // Checkbox labels use "X" for on and a space for off.
                    instance.btnShowAdmin.transform.GetChild(0).GetComponent<UILabel>().text = "X";
                }
                else
                {
                    PlayerPrefs.SetInt("isShowAdmin", 0);
                    instance.btnShowAdmin.transform.GetChild(0).GetComponent<UILabel>().text = " ";
                }
                // Refreshes the elements that depend on the admin flag so the change applies at
                // once.
                HideAdminElements.ForceUpdateStates();
            }
        }
        public static bool isControlJoystick
        {
            get { return SettingsController.instance.controlType == ControlType.Joystick; }
            set
            {
                if (value)
                {
                    // Only Joystick and Touch are set here; any other controlType reads as false
                    // and becomes Touch on the next toggle.
                    SettingsController.instance.controlType = ControlType.Joystick;
                    instance.btnControlJoyStick.transform.GetChild(0).GetComponent<UILabel>().text = "X";
                }
                else
                {
                    SettingsController.instance.controlType = ControlType.Touch;
                    instance.btnControlJoyStick.transform.GetChild(0).GetComponent<UILabel>().text = " ";
                }
            }
        }
        public static bool isControlBots
        {
            get { return SettingsController.instance.bots; }
            set
            {
                SettingsController.instance.bots = value;
                if (value)
                {
                    instance.btnControlBots.transform.GetChild(0).GetComponent<UILabel>().text = "X";
                }
                else
                {
                    instance.btnControlBots.transform.GetChild(0).GetComponent<UILabel>().text = " ";
                }
            }
        }
        public static bool isControlPlayerAI
        {
            get { return SettingsController.instance.playerAI; }
            set
            {
                SettingsController.instance.playerAI = value;
                if (value)
                {
                    instance.btnControlPlayerAI.transform.GetChild(0).GetComponent<UILabel>().text = "X";
                }
                else
                {
                    instance.btnControlPlayerAI.transform.GetChild(0).GetComponent<UILabel>().text = " ";
                }
            }
        }
        /// <summary>
        /// Cancel path: hides the popup and restores the volumes saved in Init, undoing slider
        /// changes made since then. It relies on Init having run; before that, both saved values
        /// are 0.
        /// </summary>
        public static void BackButtonAction()
        {
            instance.popupWindow.Hide();
            AudioManager.BackgroundVolume = instance.tempBackgroundVolume;
            AudioManager.SoundsVolume = instance.tempEffectsVolume;
        }

        public GalvaroPopupAnimator popupWindow;
        public GalvaroSimpleButton closeSaveButton;
        public GalvaroSimpleButton closeButton;
        public GalvaroSimpleButton btnOtherGames;
        public GalvaroSimpleButton btnLogin;
        public GalvaroSimpleButton btnShare;
        public UISlider sliderMusicBackground;
        public UISlider sliderMusicEffects;
        [Header(" == АДМИНСКИЕ КНОПКИ == ", order = 1)]
        public GalvaroSimpleButton btnLogsDisplay;
        public GalvaroSimpleButton btnLogs;
        public GalvaroSimpleButton btnShowAdmin;
        public GalvaroSimpleButton btnControlJoyStick;
        public GalvaroSimpleButton btnControlBots;
        public GalvaroSimpleButton btnControlPlayerAI;
        public GalvaroSimpleButton btnResetSaveFile;
        public GalvaroSimpleButton btnAddHeartEnergy;
        public GalvaroSimpleButton btnRemoveHeartEnergy;
        public GalvaroSimpleButton btnAddGold;

        /// <summary>
        /// Volumes at the moment Init ran; written only there and read only by BackButtonAction.
        /// </summary>
        private float tempBackgroundVolume;
        private float tempEffectsVolume;

        private void Awake()
        {
            EventDelegate.Add(closeButton.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                BackButtonAction();
            }));
            EventDelegate.Add(closeSaveButton.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                // Keeps the current slider volumes, since the sliders have already applied them.
                popupWindow.Hide();
            }));
            EventDelegate.Add(btnLogsDisplay.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                NGUIDebug.Clear();
                // Clears the on-screen debug log before toggling whether logs are drawn on the
                // display.
                UILogList.isShowLogsOnDisplay = !UILogList.isShowLogsOnDisplay;
                btnLogsDisplay.transform.GetChild(0).GetComponent<UILabel>().text = UILogList.isShowLogsOnDisplay ? "X" : string.Empty;
            }));
            // Sets the label once on wake so it matches the flag before any click.
            btnLogsDisplay.transform.GetChild(0).GetComponent<UILabel>().text = UILogList.isShowLogsOnDisplay ? "X" : string.Empty;
            
            EventDelegate.Add(btnLogs.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                UILogList.instance.Init(UILogList.Tag.All);
            }));
            EventDelegate.Add(btnAddHeartEnergy.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                // This handler calls no save itself, unlike the gold handler below.
                StoragePlayerData.inst.heartEnergy += 5;
            }));
            EventDelegate.Add(btnRemoveHeartEnergy.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                StoragePlayerData.inst.heartEnergy = 0;
            }));
            EventDelegate.Add(btnAddGold.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                // Adds 1000 gold and saves at once.
                StoragePlayerData.inst.gold += 1000;
                CharactersStorage.Save();
            }));
            // The self-assignment runs the setter, so the checkbox label and the admin elements
            // match the stored preference on wake.
            isShowAdmin = isShowAdmin;
            EventDelegate.Add(btnShowAdmin.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                isShowAdmin = !isShowAdmin;
            }));
            EventDelegate.Add(btnControlJoyStick.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                isControlJoystick = !isControlJoystick;
            }));
            EventDelegate.Add(btnControlBots.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                isControlBots = !isControlBots;
            }));
            EventDelegate.Add(btnControlPlayerAI.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                isControlPlayerAI = !isControlPlayerAI;
            }));
            EventDelegate.Add(btnResetSaveFile.onClick, new EventDelegate.Callback(delegate
            {
                AudioManager.Play(AudioList.MenuClick);
                // Rewrites the save file, then shows a two-second bubble under the button
                // confirming the reset.
                CharactersStorage.ForceRewriteSaveFile();
                TooltipManager.instance.SetSpeachText(btnResetSaveFile.gameObject, "Файл сохранения сброшен", 2, TooltipManager.BubbleDir.Down_HorizontalAuto, Vector3.up * -60);
            }));
            // Слайдер фоновой музыки
            EventDelegate.Add(sliderMusicBackground.onChange, new EventDelegate.Callback(delegate
            {
                AudioManager.BackgroundVolume = sliderMusicBackground.value;
            }));

            // Слайдер звуков событий
            EventDelegate.Add(sliderMusicEffects.onChange, new EventDelegate.Callback(delegate
            {
                AudioManager.SoundsVolume = sliderMusicEffects.value;
            }));
            
            
            // These three buttons are disabled in look and in behaviour: a click only shows the
            // notice.
            SetButtonEnableStatus(btnOtherGames, "Функционал будет доступен в следующих версиях");
            SetButtonEnableStatus(btnLogin, "Функционал будет доступен в следующих версиях");
            SetButtonEnableStatus(btnShare, "Функционал будет доступен в следующих версиях");
        }

        public void Init()
        {
            gameObject.SetActive(true);
            sliderMusicBackground.value = tempBackgroundVolume = AudioManager.BackgroundVolume;
            sliderMusicEffects.value = tempEffectsVolume = AudioManager.SoundsVolume;
            // Assigns through the properties so each checkbox label is redrawn to match the stored
            // settings; the values themselves do not change.
            isControlJoystick = SettingsController.instance.controlType == ControlType.Joystick;
            isControlBots = SettingsController.instance.bots;
            isControlPlayerAI = SettingsController.instance.playerAI;
        }

        private void SetButtonEnableStatus(GalvaroSimpleButton btn, string denyMessage)
        {
            // Clearing onClick drops any existing handlers, so the tooltip becomes the only
            // response. The button needs children named Ico and Label: the button sprite and the
            // icon get the gray shader, and the label turns gray.
            btn.onClick.Clear();
            EventDelegate.Add(btn.onClick, new EventDelegate.Callback(delegate
            {
                TooltipManager.instance.SetSpeachText(btn.gameObject, denyMessage, 2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
            }));
            btn.GetComponent<UI2DSprite>().shader = ShadersCollection.inst.shaderGray;
            btn.transform.Find("Ico").GetComponent<UI2DSprite>().shader = ShadersCollection.inst.shaderGray;
            btn.transform.Find("Label").GetComponent<UILabel>().color = Color.gray;
        }
    }
}
