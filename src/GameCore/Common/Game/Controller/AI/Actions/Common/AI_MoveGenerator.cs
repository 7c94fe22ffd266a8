/*
 * Moves toward the first generator that is not repaired, is marked safe in memory and is out of
 * sight. Once the target comes into view, the action ends.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит к генератору
/// </summary>
public class AI_MoveGenerator : AI_Move {
    public override bool finished => base.finished || IsSeen(target);

    protected override IMapObject GetTarget() {
        return GameLogic.generators.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var generator = (Generator)target;
        return base.CheckTarget(target) && !generator.repaired.value && IsSafe(generator) && !IsSeen(target);
    }
}
}
