/*
 * Builds up one player's reward from small increments and pays it out as a single sum. It pays
 * once no increment has arrived for 0.5 s or 3 s have passed since the first one. A time of 0
 * means nothing is pending. The static Check runs this for every survivor that has an entry in the
 * given map.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.UI.Rewards
{
    public class PlayerRewardProgress
    {
        public PlayerObject player;
        
        public float reward;
        public float time;

        public float timeStart;

        public PlayerRewardProgress(PlayerObject carrier)
        {
            player = carrier;
        }

        public void Check()
        {
            if (time == 0)
                return;

            // Steady increments every 0.2 s never reach the 0.5 s gap, so the 3 s limit forces the
            // payout.
            if ((Time.realtimeSinceStartup - time > 0.5f) ||
                (Time.realtimeSinceStartup - timeStart) > 3f)
            {
                if (player.isOurPlayerObject)
                {
                    // The cast truncates, so 2.9 pays 2, and the fraction is lost when reward
                    // resets below.
                    RewardsController.survivalExpGained += (int)reward;
                }

                player.expStream.Send((int) reward, true);
                reward = 0;
                time = 0;
                timeStart = 0f;
            }
        }

        public void AddReward(float newReward)
        {
            reward += newReward;
            time = Time.realtimeSinceStartup;
            if (timeStart == 0f)
                timeStart = time;
        }

        public static void Check(Dictionary<PlayerObject, PlayerRewardProgress> dict)
        {
            GameLogic.survivors.ForEach(delegate (PlayerObject player) {
                if (dict.ContainsKey(player))
                {
                    dict[player].Check();
                }
            });
        }
    }
}
