/*
 * Applies BreakDoor to the first door in sight that lies within distance, still has hp and is not
 * open, using AI_AbilityPath's flow.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Maniac {
/// <summary>
/// Ломает двери
/// </summary>
public class AI_DestroyDoor : AI_AbilityPath {
    /// <summary>
    /// Range limit for doors. Beyond it CheckTarget rejects the door, so the action finishes as the
    /// player moves away.
    /// </summary>
    private float distance = 4;

    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<BreakDoor>(target);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.doors.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        if (target == null || player.Distance(target) > distance) return false;
        var door = (Door)target;

        return base.CheckTarget(door) && door.hp.value > 0 && !door.opened;
    }
}
}
