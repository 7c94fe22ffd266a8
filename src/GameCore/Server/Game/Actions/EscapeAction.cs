/*
 * Sets a player to Escaped once they are closer to any exit in GameLogic.exits than that exit's
 * own distance threshold.
 */
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Common;

namespace GameCore.Server.Game.Actions
{
    public class EscapeAction
    {
        public EscapeAction() { }

        public static void Step(PlayerObject player)
        {
            List<GameCore.Data.MapObjects.Exit> exits = GameLogic.exits;
            int excount = exits.Count;

            for (int e = 0; e < excount; e++)
            {
                GameCore.Data.MapObjects.Exit exit = exits[e];

                if (exit.Distance(player) < exit.distance)
                {
                    ActionManager.Do(player, ActionManager.PlayerAction.SetState, PlayerState.Escaped);
                    // Stops at the first matching exit so the state is set only once per call.
                    break;
                }
            }
        }
    }
}
