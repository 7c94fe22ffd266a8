/*
 * Moves toward the first unopened chest that memory marks safe and that is not yet in view, but
 * only while the character has an empty slot. Seeing the chest ends the action.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит к сундучку
/// </summary>
public class AI_MoveChest : AI_Move {
    public override bool finished => base.finished || IsSeen(target);

    public override bool Check() {
        return player.HasEmptySlot() && base.Check();
    }

    protected override IMapObject GetTarget() {
        return GameLogic.chests.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var chest = (Chest)target;
        return base.CheckTarget(target) && !chest.opened && IsSafe(chest) && !IsSeen(target);
    }
}
}
