/*
 * Keeps the static end-of-match experience tally: per-action counters and exp constants, plus two
 * nested calculators that write into the shared totalRewardExp, rank and rankBonus fields. Call
 * PrepareRewardCalculation first, because it zeroes the total and snapshots the escaped-survivor
 * count. Then run one Recalculate, survival or maniac, which sums counter times constant, adds
 * outcome bonuses and applies the rank multiplier. ResetRewards clears every counter and
 * dictionary so the next match starts from zero.
 */
using System;
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Server.Game;
using Net;

namespace GameCore.Data
{
    public class RewardsController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Maniac counters read by RewardManiak.Recalculate; maniakKillCount is overwritten there
        /// with 4 minus the escaped count, so any value stored before that is replaced.
        /// </summary>
        public static int maniakHitCount        = 0;
        public static int maniakCatchCount      = 0;
        public static int maniakKillCount       = 0;
        public static int maniakDoorCount       = 0;
        public static int maniakGeneratorCount  = 0;


        /// <summary>
        /// Survival counters copied into RewardSurvival; survivalExpGained is the base exp before
        /// the escape bonus and rank multiplier are added.
        /// </summary>
        public static int survivalGeneratorsRepaired    = 0;
        public static int survivalPlayersHealed         = 0;
        public static int survivalPlayersSaved          = 0;
        public static int survivalExpGained             = 0;


        public const int expForRepair               = 100;
        public const int expForRepairHalp           = 100;
        public const int expForHeal                 = 50;
        public const int expForHealHelp             = 100;
        public const int expForFree                 = 50;
        public const int expForFreeHelp             = 100;

        /// <summary>
        /// Escape bonus: 300 for escaping plus 100 for each other survivor who also escaped.
        /// </summary>
        public const int expForStayAlife            = 300;
        public const int expForStayAlifeOtherPlayers= 100;


        public const int expForManiakHit       = 50;
        public const int expForManiakCatch     = 50;
        public const int expForManiakKilled    = 100;
        public const int expForManiakDoor      = 20;
        public const int expForManiakGenerator = 50;

        /// <summary>
        /// Added only when no survivor escaped.
        /// </summary>
        public const int expForManiakWin       = 250;

        /// <summary>
        /// Written by whichever Recalculate runs; rankBonus is a percentage, 5 per rank above 1, so
        /// rank 3 gives 10.
        /// </summary>
        public static float rank;
        public static float rankBonus;

        /// <summary>
        /// Per-player tallies keyed by PlayerObject; GetValueFromDictionary reads the local
        /// player's entry.
        /// </summary>
        public static Dictionary<PlayerObject, int> dictionaryRewardFreeComplete        = new Dictionary<PlayerObject, int>();
        public static Dictionary<PlayerObject, int> dictionaryRewardFreeHelped          = new Dictionary<PlayerObject, int>();
        public static Dictionary<PlayerObject, int> dictionaryRewardHealComplete        = new Dictionary<PlayerObject, int>();
        public static Dictionary<PlayerObject, int> dictionaryRewardHealHelped          = new Dictionary<PlayerObject, int>();
        public static Dictionary<PlayerObject, int> dictionaryRewardRepairingComplete   = new Dictionary<PlayerObject, int>();
        public static Dictionary<PlayerObject, int> dictionaryRewardRepairingHelped     = new Dictionary<PlayerObject, int>();



        /// <summary>
        /// rank is not cleared here because the next Recalculate overwrites it.
        /// </summary>
        public static void ResetRewards()
        {
            dictionaryRewardFreeComplete.Clear();
            dictionaryRewardFreeHelped.Clear();

            dictionaryRewardHealComplete.Clear();
            dictionaryRewardHealHelped.Clear();

            dictionaryRewardRepairingComplete.Clear();
            dictionaryRewardRepairingHelped.Clear();

            maniakHitCount          = 0;
            maniakCatchCount        = 0;
            maniakKillCount         = 0;
            maniakDoorCount         = 0;
            maniakGeneratorCount    = 0;

            survivalGeneratorsRepaired  = 0;
            survivalPlayersHealed       = 0;
            survivalPlayersSaved        = 0;
            survivalExpGained           = 0;
            rankBonus                   = 0;
            totalRewardExp              = 0;
        }


        public class RewardSurvival
        {
            public bool isEscaped;


            public int generatorsRepaired;
            public int generatorsRepairedHelped;

            public int playersHeal;
            public int playersHealHelp;

            public int playersFree;
            public int playersFreeHelp;


            /// <summary>
            /// Example: survivalExpGained 200, local player escaped, 3 survivors escaped in all
            /// gives 200 + 300 + 2 × 100 = 700; at rank 3 the bonus is 10, so 700 × 1.1 = 770. Each
            /// call on an escape also adds one heartEnergy, so calling it twice grants it twice.
            /// </summary>
            public void Recalculate()
            {
                totalRewardExp = survivalExpGained;

                generatorsRepaired  = survivalGeneratorsRepaired;
                playersHeal         = survivalPlayersHealed;
                playersFree         = survivalPlayersSaved;

                isEscaped = PlayerObject.ourPlayerObject.state.isEscaped.value;



                if (isEscaped)
                {
                    totalRewardExp += RewardsController.expForStayAlife;

                    // Subtracts one so the local player, who is counted in escapedSurvivors, is
                    // not rewarded as an ally.
                    int othersEscapedCount = GameLogic.escapedSurvivors.value - 1;

                    totalRewardExp += expForStayAlifeOtherPlayers * othersEscapedCount;

                    StoragePlayerData.inst.heartEnergy++;
                }

                rank        = PlayerObject.ourPlayerObject.state.character.rank;
                rankBonus   = (rank - 1) * 5;

                // The float product is rounded with Math.Round, so exact midpoints go to the even
                // integer.
                totalRewardExp = (int)Math.Round(totalRewardExp * (1 + (rankBonus * 0.01f)));
            }

        }

        public class RewardManiak
        {
            #region count

            /// <summary>
            /// Starts from zero rather than survivalExpGained. Example: 2 hits, 1 catch, 1 escaped
            /// survivor gives 100 + 50 + 3 × 100 = 450, and at rank 1 the bonus is 0. Needs
            /// escapedPlayersCount set by PrepareRewardCalculation beforehand.
            /// </summary>
            public void Recalculate()
            {
                totalRewardExp      = 0;
                totalRewardExp      += maniakHitCount * expForManiakHit;
                totalRewardExp      += maniakCatchCount * expForManiakCatch;

                // Assumes four survivors per match.
                maniakKillCount     = 4 - escapedPlayersCount;
                totalRewardExp      += maniakKillCount * expForManiakKilled;

                totalRewardExp      += maniakDoorCount * expForManiakDoor;

                totalRewardExp      += maniakGeneratorCount * expForManiakGenerator;

                if (escapedPlayersCount == 0)
                {
                    totalRewardExp      += expForManiakWin;

                    StoragePlayerData.inst.heartEnergy++;
                }


                rank        = PlayerObject.ourPlayerObject.state.character.rank;
                rankBonus   = (rank - 1) * 5;

                totalRewardExp = (int)Math.Round(totalRewardExp * (1 + (rankBonus * 0.01f)));
            }

            #endregion
        }

        /// <summary>
        /// Shared result of the last Recalculate; the rewards screen animates and grants this
        /// value.
        /// </summary>
        public static int totalRewardExp = 0;
        public static int escapedPlayersCount = 0;

        /// <summary>
        /// Must run before either Recalculate, because both read escapedPlayersCount and the
        /// survival path overwrites totalRewardExp.
        /// </summary>
        public static void PrepareRewardCalculation()
        {
            totalRewardExp = 0;
            escapedPlayersCount = GameLogic.escapedSurvivors.value;
        }


        /// <summary>
        /// Returns 0 when the local player has no entry instead of throwing.
        /// </summary>
        private static int GetValueFromDictionary(Dictionary<PlayerObject, int> dict)
        {
            if (dict.ContainsKey(Level.playerCharacter.playerObject))
            {
                return dict[Level.playerCharacter.playerObject];
            }

            return 0;
        }



        /// <summary>
        /// Single shared calculators; their fields hold results between Recalculate and display.
        /// </summary>
        public static RewardSurvival rewardSurvival = new RewardSurvival();
        public static RewardManiak rewardManiak     = new RewardManiak();

        public static int minExpToWin = 400;


    }
}
