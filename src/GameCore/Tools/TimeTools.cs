/*
 * Keeps a shared server clock as Unix seconds in ServerTime, converts between such timestamps and
 * DateTime values, and rounds times to the half hour. ServerTime is set elsewhere. It advances by
 * one for each second of frame time while a TimeTools instance is updating in the scene.
 */
using System;
using UnityEngine;

namespace GameCore.Tools
{
    public class TimeTools: MonoBehaviour
    {
        public static int ServerTime;

        public static DateTime ServerDateTime
        {
            get
            {
                return GetDateTimeFromTimestamp(ServerTime);
            }
        }

        public static DateTime GetDateTimeFromTimestamp(int timestamp)
        {
            DateTime dateTime = new DateTime(1970, 1, 1);
            return dateTime.AddSeconds(timestamp);
        }

        public static int GetTimestampFromDateTime(DateTime datetime)
        {
            return (int)datetime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static DateTime GetLocalTimeFromServerTimestamp(int timestamp)
        {
            // deltaValue is how far the server clock runs ahead of the device clock, and
            // subtracting it maps a server moment onto device time. Example: with the server 100 s
            // ahead, timestamp T comes back as T minus 100 s.
            int deltaValue = ServerTime - GetTimestampFromDateTime(System.DateTime.Now);

            return GetDateTimeFromTimestamp(timestamp).Subtract(TimeSpan.FromSeconds(deltaValue));
        }

        /// <summary>
        /// Rounds to the nearest half hour and drops seconds. Minutes 0–14 go to :00, 15–44 go to
        /// :30, and 45–59 go to the next full hour, e.g. 10:47 → 11:00 and 10:20 → 10:30.
        /// </summary>
        public static DateTime RoundOffDateTimeMinutes(DateTime dt)
        {
            int minutes = dt.Minute;
            int diff = 60 - minutes;

            if(diff <= 15)
            {
                minutes = 60;
            }
            else
            if(diff <= 45)
            {
                minutes = 30;
            }
            else
            {
                minutes = 0;
            }

            DateTime newDt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            newDt = newDt.AddMinutes(minutes);

            return newDt;
        }

        private float timer = 1;

        private void Update()
        {
            timer -= Time.deltaTime;
            if(timer <= 0)
            {
                // Adding 1 rather than resetting keeps the leftover fraction. A long frame leaves
                // timer negative, so later frames catch up one second each.
                timer += 1;
                ServerTime++;
            }
        }
    }
}
