/*
 * Keeps a server timestamp synced and drives countdown labels from it. A coroutine asks the server
 * for the time once a second and stores the answer in PlayerPrefs, along with the local realtime
 * at which it arrived. Each LabelTimer registers itself in a static list when it is built. Update
 * then advances the timers on active labels and drops those whose label is destroyed or inactive.
 * A timer shows the remaining minutes and seconds and runs its action once when the time reaches
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Net;
using UnityEngine;
using GameCore.Data;

// В этом классе хранятся все переменные, которые связаны с регенерацией Сердца. Таймер регенерации и время последней регенерации.
public class HeartEnergyRegeneration : MonoBehaviour
{
    /// <summary>
    /// The Unix epoch, as a DateTime.
    /// </summary>
    public static DateTime startTime = new DateTime(1970, 1, 1);

    /// <summary>
    /// Value of Time.realtimeSinceStartup when lastTimeStamp was last set from the server.
    /// GetLastTimeStampReal measures elapsed time from it.
    /// </summary>
    public static float lastTimeStampApplicationTime = 0f;

    private static List<LabelTimer> listOfLabelTimers = new List<LabelTimer>();
    private static List<LabelTimer> listOfLabelTimersToRemove = new List<LabelTimer>();

    /// <summary>
    /// Seconds a single timestamp request may run before it is abandoned for that round.
    /// </summary>
    private const float timerWaitForRequest = 15f;

    public class LabelTimer
    {
        public UILabel label;
        public Action action;

        /// <summary>
        /// Timestamp at which the countdown began; ForceUpdate can move it.
        /// </summary>
        private int startTimeStamp;

        /// <summary>
        /// Server timestamp captured when the timer was built or last reset. Local elapsed time is
        /// added to it in timerRelative.
        /// </summary>
        private int currentTimeStamp;

        private float timerRelative;

        /// <summary>
        /// Display style read by GetStringTime: 1 gives minutes and seconds with unit letters, and
        /// any other value gives m:ss.
        /// </summary>
        public int type;

        string prefix;
        string postfix;

        int timerSeconds;

        /// <summary>
        /// Renders once right away and adds itself to the static list. From then on Update drives
        /// it until its label is destroyed or inactive.
        /// </summary>
        public LabelTimer(UILabel l,string pref, string postf, int timerSecondsValue, int timerSecondsStartFrom, Action act)
        {
            timerSeconds = timerSecondsValue;
            label = l;

            prefix = pref;
            postfix = postf;

            currentTimeStamp = HeartEnergyRegeneration.lastTimeStamp;
            startTimeStamp = timerSecondsStartFrom;

            action = act;

            UpdateTimer(0f);

            HeartEnergyRegeneration.listOfLabelTimers.Add(this);
        }

        /// <summary>
        /// A negative argument keeps the current start. In both cases the timer re-anchors to the
        /// stored timestamp and restarts its local elapsed count.
        /// </summary>
        public void ForceUpdate(int startTime = -1)
        {
            if (startTime >= 0)
            {
                startTimeStamp = startTime;   
            }
            currentTimeStamp = HeartEnergyRegeneration.lastTimeStamp;
            timerRelative = 0f;
        }

        public void UpdateTimer(float delta)
        {
            // A stored timestamp of 0 means no server time has arrived yet. The timer re-reads it
            // each frame and restarts its local count until a real value appears.
            if (currentTimeStamp == 0)
            {
                currentTimeStamp = HeartEnergyRegeneration.lastTimeStamp;
                timerRelative = 0f;
            }

            // Elapsed time comes from Time.deltaTime each call.
            timerRelative += Time.deltaTime;
            
            // With timerSeconds 600, start 1000, current 1100 and 5.7 s elapsed, this gives 600 -
            // (100 + 5) = 495, so 8 minutes and 15 seconds.
            int secondsLeft =  timerSeconds - (currentTimeStamp - startTimeStamp + (int)timerRelative);
            int minutesLeft = secondsLeft / 60;

            string minutesStr = string.Empty;
            string secondsStr = string.Empty;

            // "XX" placeholders are shown while there is no server time.
            if (currentTimeStamp == 0)
            {
                minutesStr = "XX";
                secondsStr = "XX";
            }
            else if (secondsLeft <= 0)
            {

                minutesStr = "0";
                secondsStr = "00";

                if (action != null)
                {
                    // The action is cleared after it runs, so it fires once even though the label
                    // keeps showing zero on later frames.
                    action();
                    action = null;
                }
            }
            else
            {
                secondsLeft -= minutesLeft * 60;

                minutesStr = minutesLeft.ToString();
                secondsStr = secondsLeft.ToString();
            }

            label.text = prefix + GetStringTime(minutesStr,secondsStr) + postfix;
        }

        private string GetStringTime(string m, string s)
        {
            // Seconds get a leading zero, so 8 and 5 give "8:05", or "8м 05с" when type is 1.
            if (s.Length == 1) s = "0" + s;
            
            if (type == 1)
            {
                return m + "м " + s + "с";
            }
            else
            {
                return m + ":" + s;
            }    
        }
    }

    public static int lastTimeStamp
    {
        get
        {
            // Persisted in PlayerPrefs, so the last known server time survives restarts; it reads
            // 0 when never set.
            return PlayerPrefs.GetInt("HeartEnergyRegeneration_lastTimeStamp", 0);
        }
        set
        {
            PlayerPrefs.SetInt("HeartEnergyRegeneration_lastTimeStamp", value);
        }
    }

    /// <summary>
    /// Estimates the current server time from the stored value plus time since it arrived. For
    /// example, 1000 stored at realtime 50 s, read at 80.9 s, gives 1030.
    /// </summary>
    public static int GetLastTimeStampReal()
    {
        int timePassed = (int)(Time.realtimeSinceStartup - lastTimeStampApplicationTime);

        return lastTimeStamp + timePassed;
    }

    public static bool CheckLabelInTimerList(UILabel l)
    {
        for (int i = 0; i < listOfLabelTimers.Count; i++)
        {
            if (listOfLabelTimers[i].label == l)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes every timer bound to the label, not just the first.
    /// </summary>
    public static void RemoveLabelInTimerList(UILabel l)
    {
        for (int i = listOfLabelTimers.Count - 1; i >= 0; i--)
        {
            if (listOfLabelTimers[i].label == l)
            {
                listOfLabelTimers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Re-anchors every timer on the label and moves its start to newStartTime, or keeps the start
    /// if the value is negative.
    /// </summary>
    public static void UpdateLabelInTimerList(UILabel l, int newStartTime)
    {
        for (int i = listOfLabelTimers.Count - 1; i >= 0; i--)
        {
            if (listOfLabelTimers[i].label == l)
            {
                listOfLabelTimers[i].ForceUpdate(newStartTime);
            }
        }
    }

    private void Awake()
    {
        StartCoroutine(Process());
    }

    private void Update()
    {
        listOfLabelTimersToRemove.Clear();
        if (listOfLabelTimers.Count > 0)
        {
            // The loop runs backwards so removals inside it do not skip entries.
            for (int i = listOfLabelTimers.Count - 1; i >= 0; i--)
            {
                if (listOfLabelTimers[i] == null)
                {
                    continue;
                }

                if (listOfLabelTimers[i].label == null)
                {
                    listOfLabelTimers.RemoveAt(i);
                    continue;
                }

                if (listOfLabelTimers[i].label.gameObject.activeInHierarchy)
                {
                    listOfLabelTimers[i].UpdateTimer(UnityEngine.Time.deltaTime);
                }
                else
                {
                    // A timer whose label is hidden is dropped, not paused. When the label is
                    // shown again, a new LabelTimer is needed; CheckLabelInTimerList tells whether
                    // one still exists.
                    listOfLabelTimers.Remove(listOfLabelTimers[i]);
                }
            }
        }
    }

    IEnumerator Process()
    {
        do
        {
            WWW downloader = new WWW(NetSystem.inst.urlServer + "api/main/timestamp");
            float timeRequestStart = Time.realtimeSinceStartup;
            // The request is checked every 0.25 s and abandoned after timerWaitForRequest seconds.
            // A timed-out request leaves the stored time unchanged.
            while (!downloader.isDone)
            {
                if (Time.realtimeSinceStartup - timeRequestStart >= timerWaitForRequest)
                {
                    break;
                }
                yield return new WaitForSeconds(0.25f);
            }
            if (downloader.isDone)
            {
                if (string.IsNullOrEmpty(downloader.error))
                {
                    if (!string.IsNullOrEmpty(downloader.text))
                    {
                        // The first eight characters and the last one are cut away, and the rest
                        // is parsed as a number. A parse failure leaves 0, which the check below
                        // ignores.
                        string text = downloader.text.Substring(8, downloader.text.Length - 9);
                        long serverTimeStamp = 0;
                        long.TryParse(text, out serverTimeStamp);
                        if (serverTimeStamp > 0)
                        {
                            StoragePlayerData.inst.UpdateRegeneration(serverTimeStamp);

                            // The server value is narrowed to int for PlayerPrefs storage. The
                            // local anchor is reset together with it so that GetLastTimeStampReal
                            // stays consistent.
                            lastTimeStamp = (int)serverTimeStamp;
                            lastTimeStampApplicationTime = Time.realtimeSinceStartup;
                        }
                    }
                }
            }
            // The request is disposed on every path, including a timeout. The loop then waits a
            // second and repeats for as long as the component is alive.
            downloader.Dispose();
            yield return new WaitForSeconds(1f);
        } while (true);
    }
}
