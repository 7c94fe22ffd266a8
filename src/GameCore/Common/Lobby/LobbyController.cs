/*
 * Holds static lobby state: the user list, the current user and the team sizes. Lobby actions
 * passed to Output replace this state.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Lobby
{
    public class LobbyController
    {
        public static List<UserData> users = new List<UserData>();

        public static UserData currentUser;

        public static int capacity { get; private set; }
        public static int survivors { get; private set; }
        public static int maniacs { get; private set; }

        public static void Output(ActionManager.LobbyAction action, params object[] parameters)
        {
            switch (action)
            {
                // Parameters must arrive in the order user list, survivor count, maniac count. A
                // wrong type or a missing entry throws here.
                case ActionManager.LobbyAction.Update:
                    {
                        users = (List<UserData>)parameters[0];
                        survivors = (int)parameters[1];
                        maniacs = (int)parameters[2];
                        // Capacity is derived from the two counts: 4 survivors and 1 maniac give a
                        // capacity of 5.
                        capacity = survivors + maniacs;
                        break;
                    }
            }
        }
    }
}
