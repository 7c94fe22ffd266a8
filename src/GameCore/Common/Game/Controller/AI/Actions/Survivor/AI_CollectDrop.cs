/*
 * Moves to the drop nearest the player while an inventory slot is free, ignoring drops that memory
 * marks complete.
 */
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Интерфейс для получения предметов с ландшафта
/// </summary>
public class AI_CollectDrop : AI_Move {
    public override bool Check() {
        return player.HasEmptySlot() && base.Check();
    }

    protected override IMapObject GetTarget() {
        // Only the single nearest drop is tested. If memory marks it complete, no farther drop is
        // tried and Check fails.
        DropObject drop = GameLogic.GetNearestDrop(player.GetPosition());

        return CheckTarget(drop) ? drop : null;
    }

    protected override bool CheckTarget(IMapObject target) {
        return base.CheckTarget(target) && !IsComplete(target);
    }
}
}
