/*
 * Moves toward the first other survivor in the configured State, skipping any whose timerHealSelf
 * is still running.
 */
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит к персонажу
/// </summary>
public class AI_MovePlayer : AI_Move {
    protected override IMapObject GetTarget() {
        return GameLogic.survivors.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        // A null target casts to null, so this guard also rejects a missing target.
        if (other == null || other.timerHealSelf > 0) return false;

        return player != target && base.CheckTarget(target) && other.CheckState(State);
    }
}
}
