/*
 * Static logging front end. The is_write flag gates plain messages and errors, which go to
 * Debug.Log. Errors go to Debug.LogError in the editor and to the on-screen NGUIDebug output in
 * builds. A separate flag, off by default, sends WriteToScreen messages to NGUIDebug.
 */
using GameCore;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common
{
    public class Log : ScriptableObject
    {
        static string logfile;

        private static bool is_write = true;

        public static void Write(string text)
        {
            if (!is_write)
            {
                return;
            }
            // The format overloads use string.Format, so a format string that refers to missing
            // parameters throws instead of logging.
            Debug.Log(text);
        }

        public static void Write(string format, params object[] parameters)
        {
            if (!is_write)
            {
                return;
            }
            Debug.Log(string.Format(format, parameters));
        }


        /// <summary>
        /// WriteToScreen checks only this flag, not is_write.
        /// </summary>
        private static bool is_write_to_screen = false;

        public static void WriteToScreen(string test)
        {
            // Only this overload adds the "LogWrite: " prefix; the format overload writes the
            // formatted text as is.
            if (is_write_to_screen)
                NGUIDebug.Log("LogWrite: " + test);
        }

        public static void WriteToScreen(string format, params object[] parameters)
        {
            if (is_write_to_screen)
                NGUIDebug.Log(string.Format(format, parameters));
        }

        public static bool IsWriteToScreen
        {
            get
            {
                return is_write_to_screen;
            }
            set
            {
                is_write_to_screen = value;
                // Turning screen logging off also wipes whatever NGUIDebug is already showing.
                if (!is_write_to_screen)
                    NGUIDebug.Clear();
            }
        }

        public static void WriteError(string text)
        {
            if (!is_write)
            {
                return;
            }

            // Outside the editor, errors go to the screen output even when is_write_to_screen is
            // false.
            if (Application.isEditor)
                Debug.LogError(text);
            else
                NGUIDebug.Log(text);
        }

        public static void WriteError(string format, params object[] parameters)
        {
            if (!is_write)
            {
                return;
            }

            if (Application.isEditor)
                Debug.LogError(string.Format(format, parameters));
            else
                NGUIDebug.Log(string.Format(format, parameters));
        }
    }
}
