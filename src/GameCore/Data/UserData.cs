/*
 * Holds one player's per-session settings, copied from a GameSessionData.PlayerData entry: role,
 * name, character id and AI settings.
 */
using GameCore.Common.Game.Controller.AI;
using GameCore.Data;
using UnityEngine;

namespace GameCore.Data
{
    public class UserData
    {
        public Role role;
        public string username;
        public int characterId;
        public bool ai;
        public AIRole aiRole;
        public int aiLevel;

        public UserData() { }

        public UserData(GameSessionData.PlayerData pl)
        {
            if (pl.isManiak)
                role = Role.Maniac;
            else
                role = Role.Survivor;

            username = pl.playerName;
            characterId = pl.characterId;
            // Every player other than the current local one is marked as AI.
            ai = !pl.isCurrentPlayer;
            aiRole = pl.aiRole;
            aiLevel = pl.aiLevel;
        }
    }
}
