/*
 * Applies Unlock to the first chest in view not marked complete in memory, only while the player
 * has an empty slot. finished rechecks the chest but not the free slot.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Открывает сундук
/// </summary>
public class AI_UnlockChest : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<Unlock>(target);
    }

    public override bool Check() {
        return player.HasEmptySlot() && base.Check();
    }

    protected override IMapObject GetTarget() {
        return GameLogic.chests.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        return base.CheckTarget(target) && !IsComplete(target);
    }
}
}
