/*
 * Applies BreakGenerator to the first visible generator within vision distance that is unrepaired
 * but has some repair progress. It is allowed only while GameLogic.powerOn is off, though power is
 * not rechecked while running.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Maniac {
/// <summary>
/// Ломает генераторы
/// </summary>
public class AI_DestroyGenerator : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<BreakGenerator>(target);
    }

    public override bool Check() {
        return base.Check() && !GameLogic.powerOn.value;
    }

    protected override IMapObject GetTarget() {
        return GameLogic.generators.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        // Null and range are checked before the cast, so generators beyond visionDistance are
        // rejected without reading their state.
        if (target == null || target.Distance(player) > visionDistance) return false;
        var generator = (Generator)target;

        return base.CheckTarget(generator) && !generator.repaired.value && generator.repairProgress.value > 0;
    }
}
}
