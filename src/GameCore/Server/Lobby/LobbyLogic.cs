/*
 * Holds the waiting players in static lobby state. Input dispatches join, leave and start actions,
 * and each membership change is broadcast together with the role quotas of four survivors and one
 * maniac. Start spawns the players, fills free role slots with AI bots and hands the list to
 * GameLogic. Because the list and quotas are static, there is one lobby per process, shared by all
 * callers.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.UI.Lobby;

namespace GameCore.Server.Lobby
{
    public class LobbyLogic
    {
        private static List<UserData> users = new List<UserData>();
        private static int survivors = 4;
        private static int maniacs = 1;

        /// <summary>
        /// For Join and Leave, parameters[0] must be the UserData; Start ignores parameters, and
        /// any other action is not handled.
        /// </summary>
        public static void Input(ActionManager.LobbyAction action, params object[] parameters)
        {
            switch (action)
            {
                case ActionManager.LobbyAction.Join:
                    AddUser((UserData)parameters[0]);
                    break;
                case ActionManager.LobbyAction.Leave:
                    RemoveUser((UserData)parameters[0]);
                    break;
                case ActionManager.LobbyAction.Start:
                    Start();
                    break;
            }
        }

        private static void AddUser(UserData user)
        {
            users.Add(user);
            Broadcast();
        }

        private static void RemoveUser(UserData user)
        {
            // Remove uses the list's equality, so leaving with a user not in the list changes
            // nothing but still broadcasts.
            users.Remove(user);
            Broadcast();
        }

        private static void Start()
        {
            if (ActionManager.Instance.isReleaseVersion) {
                UILobby.instance.SpawnPlayers();
            } else {
                UILobbyAITest.instance.SpawnPlayers();
            }

            // Bots are added before GameLogic.Start so the game receives the full role quotas;
            // each bot's AddUser also broadcasts an update.
            AddBots();
            GameLogic.Start(users);
            // Empties the lobby so the next round starts with no users.
            users.Clear();
        }

        private static void Broadcast()
        {
            ActionManager.LobbyOutput(ActionManager.LobbyAction.Update, users, survivors, maniacs);
        }

        private static void AddBots()
        {
            int count;

            // Free slots per role; e.g. 2 joined survivors give 4 - 2 = 2 bots, and if more than
            // the quota joined the count is negative and no bot is added.
            count = survivors - users.Where(user => user.role == Role.Survivor).ToList().Count;

            for (; count > 0; count--) {
                AddBot(Role.Survivor);
            }

            count = maniacs - users.Where(user => user.role == Role.Maniac).ToList().Count;

            for (; count > 0; count--) {
                AddBot(Role.Maniac);
            }
        }

        private static void AddBot(Role role)
        {
            var user = new UserData();
            user.role = role;
            // The bool tells the storage whether the bot is a survivor.
            user.characterId = CharactersStorage.GetRandomCharacter(role == Role.Survivor);
            user.ai = true;
            AddUser(user);
        }
    }
}
