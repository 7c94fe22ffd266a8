/*
 * Advances a hanged player's death progress each tick and sets the Dead state once progress
 * reaches 1.
 */
using GameCore.Data;
using GameCore.Common;

namespace GameCore.Server.Game.Actions
{
    public static class DeathAction
    {
        public static void Step(PlayerObject player, float deltaTime)
        {
            if (player.state.state.value != PlayerState.Hanged) return;

            // With deathTime 30 and a death.duration modifier of 1, each tick adds deltaTime/30,
            // so progress starting at 0 reaches 1 after 30 seconds.
            player.deathProgress.value += deltaTime / (GameLogic.levelData.deathTime * player.GetModifier("death.duration"));
            ActionManager.Do(player, ActionManager.PlayerAction.Death, player.deathProgress.value);

            if (player.deathProgress.value >= 1)
            {
                ActionManager.Do(player, ActionManager.PlayerAction.SetState, PlayerState.Dead);
            }

        }
    }
}
