using System;
using UnityEngine;

namespace Net
{
    /// <summary>
    /// Where the game's server is. urlServer is a setting: the environment variable
    /// GAME_SERVER_URL, by default a server on this machine.
    /// </summary>
    public class NetSystem
    {
        public static NetSystem inst = new NetSystem();

        public string urlServer = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5080/";

        /// <summary>
        /// The game's page in the store, opened by the update dialog.
        /// </summary>
        public string urlMarket = "market://details?id=com.mycomp.tetatet";

        public static void GoToMarket()
        {
            Application.OpenURL(inst.urlMarket);
        }
    }
}
