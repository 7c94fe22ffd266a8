/*
 * Applies Teleport to the first survivor in view who is Stunned. Because finished re-runs
 * CheckTarget, the action ends once that survivor leaves view or stops being Stunned.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Maniac {
/// <summary>
/// Телепортирует выжившего
/// </summary>
public class AI_TeleportSurvivor : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<Teleport>(target);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.survivors.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        return base.CheckTarget(target) && other.CheckState(PlayerState.Stunned);
    }
}
}
