using System;
using UnityEngine;

namespace GameCore.Common
{
	public class AdTrackersManager : MonoBehaviour
	{
		private static string googleId = string.Empty;
		private static string refferal = string.Empty;
		private static bool isGoogleIdUpdated;

		private static void UpdateGoogleId()
		{
			Debug.Log("============================= Update Google Id Start");

			if(isGoogleIdUpdated) return;
			isGoogleIdUpdated = true;

#if UNITY_ANDROID && !UNITY_EDITOR
			try
			{
				var unityPlayer   = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				
				var contactClass = new AndroidJavaClass("com.mycomp.tetatet.OurReceiver");
				refferal = contactClass.CallStatic<string>("ReturnString");
				
				Debug.Log(contactClass.CallStatic<string>("ReturnString"));
				Debug.Log("============================= UpdateGoogleIdFinished");
			}
			catch(Exception e)
			{
				Debug.Log("============================= Update googleId Exception: " + e.Message);
				Debug.Log("============================= Update googleId Exception: " + e.Message);
			}
#endif
		}

		public static string GetRefferalString()
		{
			UpdateGoogleId();
			Debug.Log("============================= REFFERAL: ?google_id=" + googleId + "&ref=" + refferal);
			Debug.Log("============================= REFFERAL: ?google_id=" + googleId + "&ref=" + refferal);
			return refferal;
		}
	}
}
