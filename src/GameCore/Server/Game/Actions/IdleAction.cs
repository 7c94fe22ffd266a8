/*
 * Sets a player's activity to Idle through ActionManager, issuing the change only when it is not
 * already Idle.
 */
using GameCore.Data;
using GameCore.Common;

namespace GameCore.Server.Game.Actions
{
    public static class IdleAction
    {
        public static void Process(PlayerObject player)
        {
            if (player.state.activity.value != PlayerActivity.Idle)
            {
                ActionManager.Do(player, ActionManager.PlayerAction.SetActivity, PlayerActivity.Idle);
            }
        }
    }
}
