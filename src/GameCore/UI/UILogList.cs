/*
 * Keeps an in-memory log in a static list that outlives the panel. Log adds tagged entries, drops
 * the oldest past the cap, and can echo each entry on screen through NGUIDebug when a player
 * preference is on. The panel's Init renders the newest entries for one tag, or all of them, into
 * a scrolling label, and the tag buttons re-render it with their filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ExitGames.Client.Photon.LoadBalancing;
using GameCore.Common;
using GameCore.Common.Lobby;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.UI.Common;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI
{
    public class UILogList : MonoBehaviour, UIRootNode
    {
        /// <summary>
        /// One log entry: its text plus a tag, with None as the default tag.
        /// </summary>
        public class LogClass
        {
            public DateTime time;
            public Tag tag = Tag.None;
            public string text;

            public LogClass(string txt)
            {
                text = txt;
            }

            public LogClass(string txt, UILogList.Tag newTag)
            {
                text = txt;
                tag = newTag;
            }

            public string value
            {
                get
                {
                    // Rendered as "[Tag] - text", e.g. "[Purchase] - done".
                    return "[" + tag + "] - " + text;
                }
            }
        }

        public UILabel labelForLogs;
        public UIScrollView scroll;

        public GalvaroSimpleButton btnBack;

        public GalvaroSimpleButton btnTagAll;
        public GalvaroSimpleButton btnTagNone;
        public GalvaroSimpleButton btnTagPurchase;
        public GalvaroSimpleButton btnTagRequests;


        /// <summary>
        /// Static, so entries build up whether or not the panel exists.
        /// </summary>
        public static List<LogClass> listOfLogs = new List<LogClass>();

        public static UILogList instance
        {
            get
            {
                return StateMachine.PanelPool.Get<UILogList>();
            }
        }


        public static void Log(string textValue, Tag tagValue, bool isShow = true)
        {
            LogClass logC = new LogClass(textValue, tagValue);

            if (isShow)
            {
                // An entry is echoed on screen only when the caller asks for it and the stored
                // preference is on.
                if (isShowLogsOnDisplay)
                {
                    NGUIDebug.Log(logC.value);
                }
            }

            // When the count passes 2000 the oldest entry is removed before the new one is added,
            // so the list never holds more than 2001 entries.
            if (listOfLogs.Count > 2000)
            {
                listOfLogs.RemoveAt(0);
            }
            listOfLogs.Add(logC);
        }

        void Awake()
        {
            btnBack.onClick.Add(new EventDelegate(() =>
            {
                // Back only hides the panel; the log list is kept.
                ReactiveUI.SetActiveSafe(gameObject, false);
            }));


            btnTagAll.onClick.Add(new EventDelegate(() =>
            {
                Init(Tag.All);
            }));
            btnTagNone.onClick.Add(new EventDelegate(() =>
            {
                Init(Tag.None);
            }));
            btnTagPurchase.onClick.Add(new EventDelegate(() =>
            {
                Init(Tag.Purchase);
            }));
            btnTagRequests.onClick.Add(new EventDelegate(() =>
            {
                Init(Tag.Request);
            }));
        }



        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0 and read again on every access; off unless set.
        /// </summary>
        public static bool isShowLogsOnDisplay
        {
            get
            {
                return PlayerPrefs.GetInt("isShowLogsOnDisplay", 0) == 1;
            }
            set
            {
                if (value)
                {
                    PlayerPrefs.SetInt("isShowLogsOnDisplay", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("isShowLogsOnDisplay", 0);
                }
            }
        }

        public enum Tag
        {
            /// <summary>
            /// All is a filter value meaning no filtering, not a tag given to entries.
            /// </summary>
            All,
            None,
            Purchase,
            Request,
        }

        public void Init(Tag tagValue)
        {
            string finalText = string.Empty;

            int logCount = 0;
            // Walks from newest to oldest; the number shown is the entry's current list index,
            // which shifts down as old entries are dropped.
            for (int i = listOfLogs.Count - 1; i >= 0; --i)
            {
                LogClass log = listOfLogs[i];

                if (tagValue != Tag.All)
                {
                    if (log.tag != tagValue)
                    {
                        continue;
                    }
                }

                ++logCount;
                finalText += "[_" + i + "_] " + log.value + "\n\n";

                // The check comes after appending, so at most 251 entries are rendered.
                if (logCount > 250)
                {
                    break;
                }
            }

            labelForLogs.text = finalText;
            labelForLogs.UpdateNGUIText();

            // Resetting the scroll after refreshing the label makes the view start at the newest
            // entry.
            scroll.ResetPosition();

            ReactiveUI.SetActiveSafe(gameObject, true);
        }
    }
}
