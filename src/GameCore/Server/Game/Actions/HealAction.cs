/*
 * Tracks who is healing a player and completes the healing. UserUseAction stores the real time of
 * each player's latest use in a static dictionary of its own, and CheckUserUseAction treats a use
 * less than half a second old as still going on. Step ignores Normal players; for others it sets
 * Normal once healProgress reaches 1, then reports the progress.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Common;
using UnityEngine;

namespace GameCore.Server.Game.Actions
{
    public static class HealAction
    {
        public static Dictionary<PlayerObject, float> dictUserUseAction = new Dictionary<PlayerObject, float>();
        public static void UserUseAction(PlayerObject target)
        {
            if (dictUserUseAction.ContainsKey(target))
                dictUserUseAction[target] = Time.realtimeSinceStartup;
            else
                dictUserUseAction.Add(target, Time.realtimeSinceStartup);
        }
        public static bool CheckUserUseAction(PlayerObject target)
        {
            if (!dictUserUseAction.ContainsKey(target))
                return false;

            return (Time.realtimeSinceStartup - dictUserUseAction[target] < 0.5f);
        }

        public static void Step(PlayerObject target)
        {
            if (target.CheckState(PlayerState.Normal)) return;

            if (target.healProgress.value >= 1)
            {
                ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Normal);
                target.ResetCalculationHeal();
            }

            // healProgress is read after ResetCalculationHeal, so on completion ActionManager gets
            // whatever value that reset leaves.
            ActionManager.Do(target, ActionManager.PlayerAction.Heal, target.healProgress.value);
        }
    }
}
