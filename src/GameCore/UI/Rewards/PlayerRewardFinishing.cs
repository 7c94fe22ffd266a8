/*
 * Records when each player last worked on each map object, and splits a reward among the survivors
 * who worked on the same object recently. UpdateState stamps the current time, CheckState treats a
 * stamp less than 0.5 s old as active, and GetRewardValue divides maxReward by the active count
 * and rounds it. For example, 100 split over three active survivors gives 33 each. With no active
 * survivors the reward is 0.
 */
using System.Collections.Generic;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.UI.Rewards
{
    public class PlayerRewardFinishing : MonoBehaviour
    {
        public static TwoKeyDictionary<Data.PlayerObject, Data.IMapObject, float> 
            dictUserWorkPerObject = new TwoKeyDictionary<Data.PlayerObject, Data.IMapObject, float>();

        public static void UpdateState(Data.PlayerObject carrier, Data.IMapObject target)
        {
            // Creates the player's inner map on first use, then overwrites or adds the timestamp
            // for this object.
            if (!dictUserWorkPerObject.ContainsKey(carrier))
                dictUserWorkPerObject.Add(carrier, new Dictionary<Data.IMapObject, float>());

            if (dictUserWorkPerObject[carrier].ContainsKey(target))
                dictUserWorkPerObject[carrier][target] = Time.realtimeSinceStartup;
            else
                dictUserWorkPerObject[carrier].Add(target, Time.realtimeSinceStartup);
        }

        public static bool CheckState(Data.PlayerObject carrier, Data.IMapObject target)
        {
            if (!dictUserWorkPerObject.ContainsKey(carrier))
                return false;

            if (!dictUserWorkPerObject[carrier].ContainsKey(target))
                return false;

            return Time.realtimeSinceStartup - dictUserWorkPerObject[carrier][target] < 0.5f;
        }

        public static int GetRewardValue(float maxReward, Data.IMapObject target)
        {
            var tlistOfSurv = new List<Data.PlayerObject>();

            GameLogic.survivors.ForEach(delegate (Data.PlayerObject player) {
                if (CheckState(player, target))
                {
                    tlistOfSurv.Add(player);
                }
            });

            if (tlistOfSurv.Count > 0)
            {
                return Mathf.RoundToInt(maxReward / tlistOfSurv.Count);
            }

            return 0;
        }
    }
}
