/*
 * Shows a rewarded ad and reports its outcome through finish, skip or fail callbacks. The first
 * call on a device plays a bundled video followed by an own promo card whose buttons report
 * success; later calls use the Unity Ads "rewardedVideo" placement. A PlayerPrefs flag records
 * that the bundled video has played, so the switch holds across sessions.
 */
using System.Collections;
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Video;

namespace GameCore.Common
{
    public class AdsController : MonoBehaviour, UIRootNode
    {
        public enum AdsResult
        {
            Finished,
            Skipped,
            Failed
        }

        private static bool firstAdWasShow
        {
            get { return PlayerPrefs.GetInt("AdsController_firstAdWasShow", 0) == 1; }
            set
            {
                if (value) PlayerPrefs.SetInt("AdsController_firstAdWasShow", 1);
                else PlayerPrefs.SetInt("AdsController_firstAdWasShow", 0);
            }
        }
        public VideoPlayer videoPlayer;
        public GameObject cardHeroesAd;
        
        
        /// <summary>
        /// Fetched from StateMachine.PanelPool on each access rather than cached.
        /// </summary>
        public static AdsController inst
        {
            get { return StateMachine.PanelPool.Get<AdsController>(); }
        }
        
        public static void Show(System.Action finish_action = null, System.Action skip_action = null, System.Action fail_action = null)
        {
            // All effects and background music are stopped before either kind of ad starts.
            AudioManager.DumpAllSounds();
            if (!firstAdWasShow)
            {
                // The callbacks wait in static fields until a card button is pressed; skip_action
                // is not kept on this path.
                rememberFinish = finish_action;
                rememberFail = fail_action;

                var arCtrlr = StateMachine.PanelPool.Get<AdsController>();
                arCtrlr.PlayVideo();
            }
            else
            {
                ShowOptions options = new ShowOptions();
                options.resultCallback += (res) =>
                {
                    // Any ShowResult other than Finished or Skipped counts as Failed.
                    AdsResult result = AdsResult.Failed;
                    if (res == ShowResult.Finished) result = AdsResult.Finished;
                    if (res == ShowResult.Skipped) result = AdsResult.Skipped;

                    HandleShowResult(result, finish_action, skip_action, fail_action);

                };
                Advertisement.Show("rewardedVideo", options);
            }
        }

        private static void HandleShowResult(AdsResult result, System.Action finish_action, System.Action skip_action, System.Action fail_action)
        {
            if (result == AdsResult.Finished)
            {
                Log.Write(" === AdsController === : Video completed - Offer a reward to the player");

                // Null callbacks are allowed; the ?. call skips them.
                finish_action?.Invoke();
            }
            else if (result == AdsResult.Skipped)
            {
                Log.Write(" === AdsController === : Video was skipped - Do NOT reward the player");

                skip_action?.Invoke();
            }
            else if (result == AdsResult.Failed)
            {
                Log.Write(" === AdsController === : Video failed to show");

                fail_action?.Invoke();
            }
        }


        private static System.Action rememberFinish;
        private static System.Action rememberFail;

        private void Start()
        {
            videoPlayer.gameObject.SetActive(false);
            cardHeroesAd.SetActive(false);
        }

        public void PlayVideo()
        {
            this.StartCoroutine(VideoPlayingProcess());
        }

        IEnumerator VideoPlayingProcess()
        {
            videoPlayer.gameObject.SetActive(true);
            // Loops until the video is prepared and no longer playing, which is once playback has
            // ended.
            while(!videoPlayer.isPrepared || videoPlayer.isPlaying)
            {
                yield return null;
            }

            // Set only after the video ends, so if it is cut off earlier the bundled video plays
            // again on the next call.
            firstAdWasShow = true;

            videoPlayer.gameObject.SetActive(false);
            cardHeroesAd.SetActive(true);
        }

        public void OnCloseOwnAd()
        {
            // Reports Finished with the remembered callbacks, then hides the card.
            HandleShowResult(AdsResult.Finished, rememberFinish, null, rememberFail);
            cardHeroesAd.SetActive(false);
        }

        public void OnDownloadOwnAd()
        {
            // Opens an external install page, then reports Finished just as closing the card does.
            Application.OpenURL("https://app.example/install");
            HandleShowResult(AdsResult.Finished, rememberFinish, null, rememberFail);
            cardHeroesAd.SetActive(false);
        }
    }
}
