/*
 * Shows two kinds of short-lived notices: popups built from a prefab and destroyed when their fade
 * tween ends, and a global message label that Update cycles through a queue. Both use static
 * state, so any code can add text to listOfMessages without a reference to this component.
 * ForcedFinish clears both and blocks new popups for a few seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Common
{
    public class UIDialogs : UnityEngine.MonoBehaviour
    {
        private static List<GameObject> listOfPopups = new List<GameObject>();
        private const float fadeTime = 0.25f;
        private const float minShowTime = 1f;
        private const float showTime = 3f;
        public static List<string> listOfMessages = new List<string>();
        /// <summary>
        /// Starts at -showTime so the popup block in InitPopup is already over at startup: 0 - (-3)
        /// = 3, which is not below 3.
        /// </summary>
        private static float timeOfClear = -showTime;
        public UILabel labelGlobalMessage;
        private float currentTimer = 0f;

        private static UIDialogs instValue;
        public static UIDialogs inst
        {
            get
            {
                if (instValue == null) instValue = GameObject.Find("/UI Root/Dialogs").GetComponent<UIDialogs>();
                return instValue;
            }
        }

        public static void InitPopup(string txt)
        {
            // Popups requested within showTime seconds after ForcedFinish are dropped, not queued.
            if ((Time.realtimeSinceStartup - timeOfClear) < showTime) return;

            GameObject goParent = NGUITools.AddChild(inst.gameObject, GameCore.UI.Prefab.PrefabCollection.GetPrefab("Popup"));
            listOfPopups.Add(goParent);

            goParent.transform.GetChild(0).GetComponent<UILabel>().text = txt;
            TweenAlpha tw = goParent.GetComponent<TweenAlpha>();
            // Clears any callbacks the new instance carries, so only the cleanup added below runs
            // when the fade ends.
            tw.onFinished.Clear();
            tw.enabled = true;

            EventDelegate.Add(tw.onFinished, new EventDelegate.Callback(() => {
                if (listOfPopups.Contains(goParent)) listOfPopups.Remove(goParent);
                Destroy(goParent);
            }));
        }

        private void Awake()
        {
            DeactivateLabel();
        }

        private void Update()
        {
            if (labelGlobalMessage.gameObject.activeSelf == false && listOfMessages.Count > 0)
            {
                labelGlobalMessage.text = listOfMessages[0];
                listOfMessages.RemoveAt(0);

                labelGlobalMessage.gameObject.SetActive(true);
                currentTimer = 0f;
            }
            else if (labelGlobalMessage.gameObject.activeSelf)
            {
                // Timeline after a message appears: alpha rises over 0 to 0.25 s, holds at 1 until
                // 3.25 s, falls to 0 by 3.5 s, and then the label hides so the next queued message
                // can start on a later frame.
                if (currentTimer > (showTime + fadeTime * 2))
                {
                    labelGlobalMessage.gameObject.SetActive(false);
                }
                else if (currentTimer < fadeTime)
                {
                    labelGlobalMessage.alpha = currentTimer / fadeTime;
                }
                else if (currentTimer > (showTime + fadeTime))
                {
                    labelGlobalMessage.alpha = 1f - ((currentTimer - fadeTime - showTime) / fadeTime);
                }
                else labelGlobalMessage.alpha = 1f;

                currentTimer += Time.deltaTime;
                // While more messages wait, the timer is pushed to at least 2.25 s. That leaves
                // about 1 s at full alpha plus the fade-out, and a message that has just appeared
                // jumps straight to full alpha.
                if (listOfMessages.Count > 0 && currentTimer < (showTime + fadeTime - minShowTime))
                {
                    currentTimer = showTime + fadeTime - minShowTime;
                }
            }
        }

        public void DeactivateLabel()
        {
            Galvaro.Tools.GalvaroTweensAnimator.SetNull(labelGlobalMessage.GetComponent<TweenAlpha>());
            labelGlobalMessage.gameObject.SetActive(false);
        }

        public void ForcedFinish()
        {
            timeOfClear = Time.realtimeSinceStartup;
            foreach (GameObject go in listOfPopups)
            {
                if (go != null) Destroy(go);
            }
            listOfPopups.Clear();

            DeactivateLabel();
            listOfMessages.Clear();
        }
    }
}
