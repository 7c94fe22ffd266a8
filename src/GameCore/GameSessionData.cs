using GameCore.Common.Game.Controller.AI;
using GameCore.Data;
using ResourceCollection;
using UnityEngine;

namespace GameCore
{
    /// <summary>
    /// The lobby's line-up before a match: four survivor slots and the hunter's slot, and the bot
    /// roles and levels the test lobby offers.
    /// </summary>
    public static class GameSessionData
    {
        public class PlayerData
        {
            public bool isCurrentPlayer;
            public bool isManiak;
            public int characterId;
            public int rank;
            public string playerName;
            public Sprite playerAvatar;
            public AIRole aiRole;
            public int aiLevel;

            /// <summary>
            /// Fills the slot with another player of the given side: a random character of that
            /// side, a name and avatar from the avatar list, a rank, and a bot role and level.
            /// </summary>
            public void GenerateRandom(bool maniak)
            {
                isManiak = maniak;
                isCurrentPlayer = false;
                characterId = CharactersStorage.GetRandomCharacter(!maniak);

                int avatar = MainResourcesCollection.GetRandomAvatarNum();
                playerName = MainResourcesCollection.GetAvatarName(avatar);
                playerAvatar = MainResourcesCollection.GetAvatarImage(avatar);

                rank = UnityEngine.Random.Range(1, 4);
                AIRole[] roles = maniak ? maniacRoles : survivorRoles;
                int[] levels = maniak ? maniacLevels : survivorLevels;
                aiRole = roles[UnityEngine.Random.Range(0, roles.Length)];
                aiLevel = levels[UnityEngine.Random.Range(0, levels.Length)];
            }
        }

        public static AIRole[] maniacRoles = { AIRole.Hunter, AIRole.Guard };
        public static AIRole[] survivorRoles = { AIRole.Medic, AIRole.Mechanic, AIRole.Scout };

        /// <summary>
        /// The levels that Config/ai holds for each side.
        /// </summary>
        public static int[] maniacLevels = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static int[] survivorLevels = { 1, 2, 3 };

        public static PlayerData[] survivors = { new PlayerData(), new PlayerData(), new PlayerData(), new PlayerData() };
        public static PlayerData maniac = new PlayerData { isManiak = true };
    }
}
