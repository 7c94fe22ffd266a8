/*
 * Polls the server's version endpoint forever from a coroutine started in Awake. A successful
 * reply hides the connection-error overlay and may open an update dialog; three or more failures
 * in a row show the overlay and its retry form. The retry button only hides the form for a couple
 * of seconds, and the next failed poll after that brings it back. The overlay goes away only when
 * a poll succeeds.
 */
using System.Collections;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.UI.MainMenu;
using Net;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;
using GameCore.Enums;

namespace GameCore.UI
{
    public class UIInternetConnectionError : UnityEngine.MonoBehaviour
    {
        private const float timerWaitForRequest = 15f;
        private const float timerBackground = 20f;
        private const float timerMain = 2f;
        private const float timerHideForm = 2f;
        private const int errorsCountToMessage = 3;
        
        private int errorCounter;
        public GameObject objBackground;
        public GameObject objForm;
        public GalvaroSimpleButton btnRetry;
        /// <summary>
        /// Counts down in Update; while it is positive, a failed poll does not bring back a form
        /// that the retry button hid.
        /// </summary>
        private float timerForm = 5;
        /// <summary>
        /// Stays -1 until the first successful reply, which keeps the short first-poll interval.
        /// </summary>
        private int lastVersion = -1;

        private void Awake()
        {
            ReactiveUI.SetActiveSafe(objBackground, false);
            ReactiveUI.SetActiveSafe(objForm, false);

            StartCoroutine(Process());
            EventDelegate.Add(btnRetry.onClick, new EventDelegate.Callback(() => { ReactiveUI.SetActiveSafe(objForm, false); timerForm = timerHideForm; }));
        }

        private void Update()
        {
            if (timerForm > 0)
            {
                timerForm -= Time.deltaTime;
            }
            // Debug shortcut outside release builds: holding Space and pressing T runs the version
            // check as if the server had returned 100.
            if (Input.GetKey(KeyCode.Space) && !ActionManager.Instance.isReleaseVersion && Input.GetKeyDown(KeyCode.T))
            {
                CheckVersion(100);
            }
        }
        
        private IEnumerator Process()
        {
            while (true)
            {
                WWW downloader = new WWW(NetSystem.inst.urlServer + "api/main/getVersion");
                float timeRequestStart = Time.realtimeSinceStartup;
                while (!downloader.isDone)
                {
                    // Stops waiting after 15 s, checking every 0.25 s; the unfinished request then
                    // counts as a failure.
                    if (Time.realtimeSinceStartup - timeRequestStart >= timerWaitForRequest)
                        break;
                    yield return new WaitForSeconds(0.25f);
                }
                if (downloader.isDone && string.IsNullOrEmpty(downloader.error))
                {
                    // Drops the first 11 characters and the last one of the reply: a 20-character
                    // reply yields the 8 characters starting at index 11. If parsing fails,
                    // versionInt stays 0.
                    string version = downloader.text.Substring(11, downloader.text.Length - 12);
                    int versionInt = 0;
                    int.TryParse(version, out versionInt);
                    CheckVersion(versionInt);
                    ReactiveUI.SetActiveSafe(objBackground, false);
                    ReactiveUI.SetActiveSafe(objForm, false);
                    errorCounter = 0;
                }
                else
                {
                    errorCounter++;
                    if (errorCounter >= errorsCountToMessage)
                    {
                        if (!objBackground.activeSelf)
                        {
                            ReactiveUI.SetActiveSafe(objBackground, true);
                            GalvaroTweensAnimator.PlayFormStart(objBackground.GetComponent<TweenAlpha>());
                            ReactiveUI.SetActiveSafe(objForm, true);
                        }
                        if (timerForm <= 0)
                        {
                            ReactiveUI.SetActiveSafe(objForm, true);
                        }
                    }
                }
                // Ends the request, also one abandoned after the timeout.
                downloader.Dispose();
                // Wait before the next poll: 0.5 s until a version arrives, 2 s while errors
                // persist or the overlay shows, otherwise 20 s.
                if (lastVersion < 0)
                    yield return new WaitForSeconds(timerMain / 4);
                else if (objBackground.activeSelf || errorCounter > 0)
                    yield return new WaitForSeconds(timerMain);
                else yield return new WaitForSeconds(timerBackground);
            }
        }

        private void CheckVersion(int minVersion)
        {
            lastVersion = minVersion;
            // The update dialog is only offered on these three screens, and it is opened again on
            // every successful poll while the server version stays higher.
            if (StateMachine.State == StateMachine.GameState.CharacterSelection || StateMachine.State == StateMachine.GameState.MainMenu || StateMachine.State == StateMachine.GameState.Settings)
            {
                if (minVersion > ActionManager.Instance.VersionCode)
                {
                    UIDialogs_Standart.inst.InitDialog("Вышла новая версия игры", "Пожалуйста, перейдите в GooglePlay для обновления", "Обновить", NetSystem.GoToMarket);
                    // Set after InitDialog, which resets it to true, so the update buttons do not
                    // close the dialog, and dismissing it through isActiveted quits the
                    // application.
                    UIDialogs_Standart.isDeactivateOnPress = false;
                }
            }
        }
    }
}
