/*
 * Uses AI_MovePlayer's survivor selection, but Check also requires GameLogic.powerOn to be set.
 */
using GameCore.Data;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит от бешеного
/// </summary>
public class AI_MoveEscapePlayer : AI_MovePlayer {
    public override bool Check() {
        return GameLogic.powerOn.value && GetTarget() != null;
    }
}
}
