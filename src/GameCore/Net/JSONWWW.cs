/*
 * Sends one HTTP request through Unity's WWW with the session token added to the URL, and returns
 * the reply as a MiniJSON object. The constructor starts the download; callers poll processing
 * until it turns false, then call GetResponse and Dispose. Unless SkipCollisionCheck is set, the
 * static command_current slot lets one request own the channel at a time, and a request that loses
 * the slot stops on its next poll.
 */
using System;
using GameCore.Common;
using GameCore.Data;
using GameCore.Network;
using GameCore.Tools;
using Tools;
using UnityEngine;

namespace GameCore.Net
{
	public class JSONWWW
	{
		[Flags]
		public enum Options 
		{
			SkipCollisionCheck = 1,
			WithUniqueIdSend = 2,
			ErrorNotReturnNull = 4
		}

		private const float timeout = 6.0f;
		/// <summary>
		/// Measured from command_start_current, which retries do not reset, so all attempts
		/// together get 20 s.
		/// </summary>
		private const float timeout_long = 20.0f;

		private static JSONWWW command_current;
		private static float command_start_time;

		private bool has_lag;

		private WWW downloader;
		private string url_copy;
		private WWWForm form_copy;
		private Options options;
		private float command_start_current;

		private static float V_time_last_request;		//Время последнего запроса
		private static int ResponseNum = 0;
		public JSONWWW(string url) : this(url, null)
		{
		}

		public JSONWWW(string url,WWWForm form) : this(url,form, 0)
		{
		}

		[NonSerialized]
		public bool isCheckPing = true;
		private int retry_counter = 3;
		public JSONWWW(string url, WWWForm form,Options options)
		{
			try
			{
				V_time_last_request = Time.realtimeSinceStartup;
				command_start_current = Time.realtimeSinceStartup;

				url = UrlFinalizer(url);

				url_copy = url;
				form_copy = form;
				this.options = options;

				// A new request takes the slot if the slot is free, if the holder started more
				// than 1.5 s ago (6 * 0.25), or if it skips the check. Otherwise no download
				// starts, downloader stays null, processing returns false at once and GetResponse
				// returns null.
				if(command_current == null || Time.realtimeSinceStartup - command_start_time > timeout * 0.25f ||
					(options & Options.SkipCollisionCheck) == Options.SkipCollisionCheck)
				{
					if((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck)
					{
						command_current = this;
						command_start_time = Time.realtimeSinceStartup;
					}
					Log.Write("WWW запрос: " + UrlForLog(url));
					downloader = form != null ? new WWW(url, form) : new WWW(url);
				}
				else
				{
					Log.Write("command already running");
				}
			}
			catch(Exception e)
			{
				Log.Write(e.Message);
			}
		}

		public static string UrlFinalizer(string url)
		{
			if(!string.IsNullOrEmpty(Player.token))
				url = NetHelper.AddGetParam(url, "token", Player.token);

			return url;
		}

		internal static string UrlForLog(string url)
		{
			if(string.IsNullOrEmpty(url) || string.IsNullOrEmpty(Player.token))
				return url;

			return url.Replace(Player.token, "***");
		}

		public static float RequestTime { get { return command_current != null ? Time.realtimeSinceStartup - command_start_time : 0.0f; } }
		public static float TimeFromLastRequest { get { return Time.realtimeSinceStartup - V_time_last_request; } }

		public bool processing
		{
			get
			{
				if(downloader == null)
				{
					Debug.Log("downloader стал нулевым");
					return false;
				}
				// Stops if another request has since taken the slot or 20 s have passed, and drops
				// this download.
				if((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck && command_current != this ||
				   Time.realtimeSinceStartup - command_start_current > timeout_long)
				{
					Log.Write("processing, command time out " + (Time.realtimeSinceStartup - command_start_current));
					NetHelper.DisposeWWWInBackground(downloader);
					downloader = null;
					return false;
				}

				if(!downloader.isDone)
					return true;
				
				if(!string.IsNullOrEmpty(downloader.error))
				{
					Log.Write("processing error = " + downloader.error);
					// Three retries reuse the saved URL and form, giving at most four attempts;
					// returning true keeps the caller polling the new download.
					if(retry_counter > 0)
					{
						retry_counter--;
						downloader.Dispose();
						downloader = form_copy != null ? new WWW(url_copy, form_copy) : new WWW(url_copy);
						Log.Write("=================RETRY REQUEST==================");
					}
					else
					{
						Log.Write("=================RETRY EXUSTED==================");
						return false;
					}

					return true;
				}

				if(string.IsNullOrEmpty(downloader.text))
				{
					Log.WriteToScreen("ОШИБКА - ответ сервера не содержит никакой информации");
				}
				// Frees the slot only on a completed reply; for requests using the slot, this
				// point is reached only while command_current is still this one.
				if((options & Options.SkipCollisionCheck) != Options.SkipCollisionCheck)
				{
					command_current = null;
				}

				return false;
			}
		}

		public void Dispose()
		{
			if(downloader != null)
			{
				downloader.Dispose();
				downloader = null;
			}
		}

		/// <summary>
		/// Returns null while unfinished, on a transport error, on text that does not parse as
		/// JSON, or on a reply with an error key unless ErrorNotReturnNull is set.
		/// </summary>
		public MiniJSON.JSONObject GetResponse()
		{
			if(ReferenceEquals(downloader, null)
			|| !downloader.isDone)
				return null;

			if(!string.IsNullOrEmpty(downloader.error))
			{
				Log.Write("INOE: " + downloader.error);
				return null;
			}

			ResponseNum++;
			Debug.Log("[" + ResponseNum + "] " + downloader.text);

			var result = MiniJSON.JSONObject.Parse(downloader.text);
			if(result == null)
			{
				Log.Write("result is not json");
				return null;
			}

			if(result.ContainsKey("error"))
			{
				Log.WriteToScreen("Error: " + result.GetInt("error"));
	
				bool toReturn = false;
				if((options & Options.ErrorNotReturnNull) == Options.ErrorNotReturnNull)
				{
					toReturn = true;
				}
				if(!toReturn)
				{
					return null;
				}
			}
			
			// Every accepted reply carrying a user object also updates Player.inFight as a side
			// effect.
			if(result.ContainsKey("user"))
			{
				MiniJSON.JSONObject user = result.GetObject("user");
				Player.inFight = user.GetBoolean("inFight");
			}

			return result;
		}

		private void ServerServicing()
		{
			Debug.Log("Server is in service. Please wait and try again...");
		}
	}
}
