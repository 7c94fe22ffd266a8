/*
 * Drives one shared modal dialog with a title, a text and up to two buttons, each running a
 * caller's action. Static flags track whether the form is shown and whether pressing a button
 * closes it. InitDialog resets the second flag to true, so a caller that wants a dialog to stay
 * open must clear it after the call. The instance lives on the same object as UIDialogs, and the
 * anchor is repositioned every frame to fit the current text.
 */
using GameCore.Common.AudioSystem;
using ResourceCollection;
using Galvaro.Tools;
using System;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIDialogs_Standart : UnityEngine.MonoBehaviour
    {
        private static UIDialogs_Standart instValue;
        public UnityEngine.Transform anchor;
        public UILabel title;
        public UILabel text;
        public GalvaroSimpleButton btnMain;
        public GalvaroSimpleButton btnSecond;

        public GalvaroSimpleButton btnBackGround;
        public UIWidget wgtBackground;

        public GalvaroPopupAnimator popupWindow;
        private static bool isFormShown;

        /// <summary>
        /// Reports the dialog as shown only while the popup's target object is still active.
        /// Assigning false while it is shown hides the dialog, or quits the application when
        /// buttons are set not to close it; assigning true does nothing.
        /// </summary>
        public static bool isActiveted
        {
            get { return isFormShown && inst.popupWindow.objDeactivateOnHide.activeSelf; }
            set
            {
                if (isActiveted && value == false)
                {
                    if(isDeactivateOnPress == false)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        inst.Hide();
                    }
                }
            }
        }
        public static UIDialogs_Standart inst { get {
                if (instValue == null) instValue = UI.Common.UIDialogs.inst.GetComponent<UI.Common.UIDialogs_Standart>();
                return instValue;
            } }
        public static bool isDeactivateOnPress = true;

        public void InitDialog(string strTitle, string strText, string btnMainText = null,
                Action actionMain = null, string btnSecondText = null, Action actionSecond = null)
        {
            isFormShown = true;
            isDeactivateOnPress = true;
            title.text = strTitle;
            text.text = strText;

            text.UpdateNGUIText();
            
            if (!string.IsNullOrEmpty(btnMainText))
            {
                // The background button is enabled only for a dialog with no buttons.
                btnBackGround.isEnabled = false;
                ReactiveUI.SetActiveSafe(btnMain.gameObject, true);
                btnMain.onClick.Clear();
                btnMain.transform.GetChild(0).GetComponent<UILabel>().text = btnMainText;
                EventDelegate.Add(btnMain.onClick, new EventDelegate.Callback(delegate
                {
                    AudioManager.Play(AudioList.MenuClick);
                    // isFormShown is cleared before the action runs, so an action that calls
                    // InitDialog sets it back to true, which the check after the action detects.
                    if (isDeactivateOnPress) isFormShown = false;
                    if (actionMain != null) actionMain();
                    // A dialog that the action opened in this window stays open.
                    if (isDeactivateOnPress && !isFormShown) popupWindow.Hide();
                }));
                if (!string.IsNullOrEmpty(btnSecondText))
                {
                    ReactiveUI.SetActiveSafe(btnSecond.gameObject, true);
                    btnSecond.onClick.Clear();
                    btnSecond.transform.GetChild(0).GetComponent<UILabel>().text = btnSecondText;
                    EventDelegate.Add(btnSecond.onClick, new EventDelegate.Callback(delegate
                    {
                        AudioManager.Play(AudioList.MenuClick);
                        if (isDeactivateOnPress) isFormShown = false;
                        if (actionSecond != null) actionSecond();
                        // A dialog that the action opened in this window stays open.
                        if (isDeactivateOnPress && !isFormShown) popupWindow.Hide();
                    }));
                }
                else
                {
                    ReactiveUI.SetActiveSafe(btnSecond.gameObject, false);
                }
            }
            else
            {
                ReactiveUI.SetActiveSafe(btnMain.gameObject, false);
                ReactiveUI.SetActiveSafe(btnSecond.gameObject, false);
                btnBackGround.isEnabled = true;
            }
            
            ReactiveUI.SetActiveSafe(popupWindow.objDeactivateOnHide, true);
            // Calls Update directly so the anchor fits the new text in this frame rather than the
            // next.
            Update();
        }

        public void Hide()
        {
            isFormShown = false;
            popupWindow.Hide();
        }

        void Update()
        {
            // With buttons shown, the anchor sits at half of height + 130, otherwise at half the
            // height: a background 200 high gives 165 or 100. UIWidget.height is an int, so odd
            // sums lose their half.
            anchor.localPosition = btnMain.gameObject.activeSelf ? (Vector3.up * ((wgtBackground.height + 130) / 2)) : (Vector3.up * (wgtBackground.height / 2));
        }
    }
}
