/*
 * Settings holder found lazily under the /StateMachine object. The control type is kept in
 * PlayerPrefs under a fixed key shared by all players, unlike the per-player keys in SaveManager.
 */
using UnityEngine;
using GameCore.Enums;

namespace GameCore.Common
{
    public class SettingsController : MonoBehaviour
    {
        private static SettingsController instanceValue = null;

        public static SettingsController instance
        {
            get
            {
                if (instanceValue == null)
                {
                    // When /StateMachine is not in the scene, Find returns null and this line
                    // throws a NullReferenceException.
                    instanceValue = GameObject.Find("/StateMachine").GetComponentInChildren<SettingsController>();
                }

                return instanceValue;
            }
        }

        public bool bots = true;
        public bool playerAI = false;

        public ControlType controlType
        {
            get
            {
                // If the key was never set, the default of 1 gives Joystick. Any stored value
                // other than 1 reads as Touch.
                return PlayerPrefs.GetInt("ControlType_Joystick", 1) == 1 ? ControlType.Joystick : ControlType.Touch;
            }
            set
            {
                var ind = 0;
                if (value == ControlType.Joystick)
                {
                    ind = 1;
                }

                // The setter does not call PlayerPrefs.Save, so the value is flushed whenever
                // Unity next saves prefs.
                PlayerPrefs.SetInt("ControlType_Joystick", ind);
            }
        }
    }
}
