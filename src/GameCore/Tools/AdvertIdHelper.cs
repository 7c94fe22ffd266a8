/*
 * On Awake asks Unity for the device advertising identifier; when the asynchronous callback
 * reports tracking enabled, a non-empty id is stored in the static AdvertisingId and logged,
 * otherwise the field stays an empty string.
 */
using GameCore.Common;
using UnityEngine;

namespace GameCore.Tools
{
    public class AdvertIdHelper : MonoBehaviour
    {
        public static string AdvertisingId = string.Empty;

        private void Awake()
        {
            Application.RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback);
        }

        private void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg)
        {
            // With tracking disabled the callback returns at once, so neither the id nor any error
            // message is recorded.
            if (!trackingEnabled)
            {
                return;
            }

            if (!string.IsNullOrEmpty(advertisingId))
            {
                AdvertisingId = advertisingId;
                Log.Write("AdvertIdHelper Id = {0}", advertisingId);
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
                Log.Write("AdvertIdHelper error {0}", errorMsg);
            }
        }
    }
}
