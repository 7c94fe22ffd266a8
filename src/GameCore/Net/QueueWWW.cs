/*
 * Runs keyed downloads one at a time in creation order, with delayed retries. The static
 * downloaders map holds each key's creation time. GetInstance refuses a key whose entry is younger
 * than 5 s, a new instance overwrites its key's entry, and a download starts only when no other
 * key has an earlier time. Callers poll processing until it returns false, then read error or text
 * and call Dispose, which frees the key. Instances with an empty key skip the queue entirely.
 */
using System;
using System.Collections.Generic;
using GameCore.Common;
using UnityEngine;
using Object = System.Object;

namespace GameCore.Net
{
    public class QueueWWW : IDisposable
    {
        private const float timeout = 5.0f;
        private const float timeout_long = 20.0f;

        private string url;
        private WWWForm form;
        private string key;
        private WWW downloader = null;
        private float time_start;
        private float time_download;
        /// <summary>
        /// Maps each key to the creation time of its newest instance; entries older than 20 s are
        /// purged, so a stalled key cannot block the queue indefinitely.
        /// </summary>
        private static Dictionary<string, float> downloaders = new Dictionary<string, float>();
        private bool restart_download = false;
        private float restart_time;
        /// <summary>
        /// Ten restarts are allowed; the count is set to zero when this instance no longer owns its
        /// key, so errors then end polling instead of retrying.
        /// </summary>
        private int try_counter = 10;

        private QueueWWW(string key, string url, WWWForm form)
        {
            time_start = Time.realtimeSinceStartup;

            if(!String.IsNullOrEmpty(key))
            {
                downloaders[key] = time_start;
            }

            this.key = key;

            url = JSONWWW.UrlFinalizer(url);

            this.url = url;
            this.form = form;

            downloader = null;
        }

        public static QueueWWW GetInstance(string key, string url)
        {
            return GetInstance(key, url, null);
        }

        public static QueueWWW GetInstance(string key, string url, WWWForm form)
        {
            if(CanBeQueued(key))
            {                
                return new QueueWWW(key, url, form);
            }
            
            return null;
        }

        private static bool CanBeQueued(string key)
        {
            if(String.IsNullOrEmpty(key))
                return true;
            
            if(!downloaders.ContainsKey(key))
                return true;

            // A key already present can be reused after 5 s; the new instance then replaces the
            // old one's time in the map.
            if(downloaders.ContainsKey(key) && Time.realtimeSinceStartup - downloaders[key] > timeout)
                return true;

            return false;
        }

        private bool IsReadyToDownload(string key)
        {
            if(String.IsNullOrEmpty(key))
                return true;

            List<string> keysForRemove = new List<string>();
            foreach(string nextKey in downloaders.Keys)
            {
                if(Time.realtimeSinceStartup - downloaders[nextKey] > timeout_long)
                {
                    keysForRemove.Add(nextKey);
                }
            }

            foreach(string nextKey in keysForRemove)
            {
                downloaders.Remove(nextKey);
            }

            // Strict ordering by creation time: an older entry under another key blocks this one,
            // while an equal time does not.
            foreach(string nextKey in downloaders.Keys)
            {
                if(nextKey != key && downloaders[nextKey] < time_start)
                {
                    return false;
                }
            }

            // Without its own current entry, this instance has lost ownership of the key, so it
            // still runs but gets no retries.
            if(!downloaders.ContainsKey(key))
            {
                try_counter = 0;
            }

            if(downloaders.ContainsKey(key) && downloaders[key] != time_start)
            {
                try_counter = 0;
            }

            return true;
        }

        public bool processing
        {
            get
            {
                if(downloader == null)
                {
                    if(IsReadyToDownload(key))
                    {
                        Log.Write("[{1}] QueueWWW загрузка запущена: url = {0}", JSONWWW.UrlForLog(url), Time.realtimeSinceStartup);
                        downloader = form != null ? new WWW(url, form) : new WWW(url);
                        time_download = Time.realtimeSinceStartup;
                    }                    
                }

                // A pending restart is abandoned when the key is gone or taken over by a newer
                // instance, and otherwise waits until restart_time.
                if(restart_download)
                {
                    if(String.IsNullOrEmpty(key) || !downloaders.ContainsKey(key))
                    {
                        try_counter = 0;
                        restart_download = false;
                        return false;
                    }

                    if(downloaders.ContainsKey(key) && downloaders[key] != time_start)
                    {
                        try_counter = 0;
                        restart_download = false;
                        return false;
                    }

                    if(Time.realtimeSinceStartup < restart_time)
                    {
                        return true;
                    }

                    Log.Write("[{0}] QueueWWW загрузка перезапущена: url = {1}", Time.realtimeSinceStartup, JSONWWW.UrlForLog(url));

                    restart_download = false;
                    try_counter--;
                    // downloader is non-null here because restart_download is only set after a
                    // finished download.
                    downloader.Dispose();
                    downloader = form != null ? new WWW(url, form) : new WWW(url);
                }

                if(downloader != null)
                {
                    if(downloader.isDone)
                    {
                        if(!String.IsNullOrEmpty(downloader.error))
                        {
                            if(try_counter > 0)
                            {
                                restart_download = true;
                                // The delay grows with each retry: with try_counter 10 the first
                                // restart is immediate, at 9 it waits 0.5 s, and at 1 it waits 4.5
                                // s.
                                restart_time = Time.realtimeSinceStartup + (10 - try_counter) * 0.5f;
                                return true;
                            }
                        }
                        else
                        {
                            // Success frees the key at once so the next queued download can start;
                            // a final error leaves the entry until Dispose or the 20 s purge.
                            if(!String.IsNullOrEmpty(key) && downloaders.ContainsKey(key))
                            {
                                downloaders.Remove(key);
                            }
                        }
                    }
                    
                    return !downloader.isDone;
                }
            
                // No download yet means the instance is still waiting its turn, so the caller
                // keeps polling.
                return true;
            }
        }

        public string error
        {
            get
            {
                if(downloader != null)
                {
                    return downloader.error;
                } 
                return "Загрузка не была произведена по неизвестной причине";        
            }
        }
        
        public string text
        {
            get
            {
                if(downloader != null)
                {
                    return downloader.text;
                }        
                return String.Empty;
            }
        }

        public void Dispose()
        {
            if(downloader != null)
            {
                downloader.Dispose();
            }

            if(!String.IsNullOrEmpty(key) && downloaders.ContainsKey(key))
            {
                downloaders.Remove(key);                
            }
        }

        public static int DownloadInQueue { get { return downloaders.Count; } }
    }
}
