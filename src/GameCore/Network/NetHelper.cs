using System;
using System.Collections;
using GameCore.Common;
using UnityEngine;

namespace GameCore.Network
{
    public static class NetHelper
    {
        /// <summary>
        /// Appends key=value (escaped) with "?" or "&amp;", whichever the url needs.
        /// </summary>
        public static string AddGetParam(string url, string key, string value)
        {
            return url + (url.Contains("?") ? "&" : "?") + key + "=" + Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Disposes a request once it has ended, without holding up the caller.
        /// </summary>
        public static void DisposeWWWInBackground(WWW www)
        {
            ActionManager.Instance.StartCoroutine(DisposeWhenDone(www));
        }

        static IEnumerator DisposeWhenDone(WWW www)
        {
            while (!www.isDone)
            {
                yield return null;
            }
            www.Dispose();
        }
    }
}
