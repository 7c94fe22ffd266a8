/*
 * Heals the first other survivor in view who is Wounded, has not moved and is not self-healing,
 * through the Heal ability.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Лечит игрока
/// </summary>
public class AI_HealPlayer : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        // GetAbility runs at Prepare and on each repath, so a held FirstAid is applied before
        // every Heal attempt.
        UseItem<FirstAid>();
        return NextAbility<Heal>(target);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.survivors.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        if (other == null || other.timerHealSelf > 0) return false;

        return player != target && base.CheckTarget(target) && !other.moved.value &&
               other.CheckState(PlayerState.Wounded);
    }
}
}
