using GameCore.Network;
using UnityEngine;

namespace Net
{
    /// <summary>
    /// Reports a game event to the server: a GET of urlServer + "api/main/statistic" with the event
    /// as "type" and its numbers as "value" and "value2". The answer is not read.
    /// </summary>
    public static class StatisticRequest
    {
        public enum TYPE
        {
            FREE_SELF,
            FREE_OTHER,
            HEAL_SELF,
            HEAL_OTHER,
            REPAIR
        }

        public static void Send(StatRequestType type, int value = 0, int value2 = 0)
        {
            SendEvent(type.ToString(), value, value2);
        }

        /// <summary>
        /// Numbered events, e.g. 1 (match lost) and 2 (match won) with 0 for a survivor and 1 for
        /// the hunter, 8 (item found), 12 (hunter seen).
        /// </summary>
        public static void Send(int type, int value = 0)
        {
            SendEvent(type.ToString(), value, 0);
        }

        public static void Send(TYPE type)
        {
            SendEvent(type.ToString(), 0, 0);
        }

        static void SendEvent(string type, int value, int value2)
        {
            string url = NetSystem.inst.urlServer + "api/main/statistic";
            url = NetHelper.AddGetParam(url, "type", type);
            url = NetHelper.AddGetParam(url, "value", value.ToString());
            url = NetHelper.AddGetParam(url, "value2", value2.ToString());
            new WWW(url);
        }
    }
}
