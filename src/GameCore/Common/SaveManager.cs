/*
 * Wraps PlayerPrefs with keys prefixed by the current player's id, so each player id keeps its own
 * values. Setters save immediately; getters return a default when the key is absent.
 */
using UnityEngine;

namespace GameCore.Common
{
    public class SaveManager : MonoBehaviour
    {
        private void Awake()
        {
            BaseInitialization();
        }

        public class Keys
        {
            /// <summary>
            /// These are the raw key names; PlayerKey adds the player prefix when they are stored.
            /// </summary>
            public static string PlayerName = "Player_Name";
            public static string SoundsBundle = "sounds_loaded_version_";
            public static string MusicOnOffValue = "MusicOnOffValue";
            public static string SoundOnOffValue = "SoundOnOffValue";
            public static string HighPerformanceMod = "HighPerformanceMod";
            public static string SettingsTab = "settings_tab";
        }

        public static void SetSaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(PlayerKey(key), value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// def is returned only when the key is missing; a stored value is returned even when it
        /// equals def.
        /// </summary>
        public static int GetSaveInt(string key, int def)
        {
            if (!PlayerPrefs.HasKey(PlayerKey(key)))
            {
                return def;
            }

            else
            {
                return PlayerPrefs.GetInt(PlayerKey(key));
            }
        }

        public static void SetSaveString(string key, string value)
        {
            PlayerPrefs.SetString(PlayerKey(key), value);
            PlayerPrefs.Save();
        }

        public static string GetSaveString(string key)
        {
            if (!PlayerPrefs.HasKey(PlayerKey(key)))
            {
                // A missing key and a stored empty string both come back as an empty string.
                return string.Empty;
            }

            return PlayerPrefs.GetString(PlayerKey(key));
        }

        public static string PlayerKey(string key)
        {
            // Player id 42 with key "Player_Name" gives "42_Player_Name". Data.Player.id must be
            // set before any read or write, or values land under another id's prefix.
            return string.Format("{0}_{1}", Data.Player.id.ToString(), key);
        }

        public void BaseInitialization()
        {
        }

    }
}
