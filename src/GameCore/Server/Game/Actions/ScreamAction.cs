/*
 * Counts down two per-player timers and triggers screams through ActionManager. A wounded player
 * gives a pain scream every 20 to 40 seconds, and a player with fear above 0.2 gives a fear scream
 * about once a second. Stunned, hanged and dead players are skipped entirely.
 */
using GameCore.Data;
using GameCore.Common;

namespace GameCore.Server.Game.Actions
{
    public static class ScreamAction
    {
        public static void Step(PlayerObject target, float delta)
        {
            if (target.CheckState(PlayerState.Stunned, PlayerState.Hanged, PlayerState.Dead)) return;

            if (target.state.state.value == PlayerState.Wounded)
            {
                if (target.timeBeforeScreamPain >= delta)
                {
                    target.timeBeforeScreamPain -= delta;
                }
                else
                {
                    // A timer that was 0 or below is only reloaded with no scream; a positive
                    // remainder smaller than delta means the wait has just run out.
                    if (target.timeBeforeScreamPain > 0)
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.Scream, new Scream(target, Scream.PAIN, 1f));
                    }
                    target.timeBeforeScreamPain = GameLogic.random.GetRandomFromRange(20f, 40f);
                }
            }

            if (target.state.fear.value > 0.2f)
            {
                if (target.timeBeforeScreamFear >= delta)
                {
                    target.timeBeforeScreamFear -= delta;
                }
                else
                {
                    if (target.timeBeforeScreamFear > 0)
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.Scream, new Scream(target, Scream.FEAR, 0.01f));
                    }
                    target.timeBeforeScreamFear = 1f;
                }
            }
        }
    }
}
