/*
 * Applies Free to the first other survivor in view who is Hanged and not self-healing, but only
 * while the player is in Normal state. The action ends when that survivor leaves view, stops being
 * Hanged or starts self-healing.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Освобождает раненого игрока
/// </summary>
public class AI_FreePlayer : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<Free>(target);
    }

    public override bool Check() {
        return base.Check() && player.CheckState(PlayerState.Normal);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.survivors.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        if (other == null || other.timerHealSelf > 0) return false;

        return player != target && base.CheckTarget(target) && other.CheckState(PlayerState.Hanged);
    }
}
}
