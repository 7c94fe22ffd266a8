/*
 * Repairs the first generator in view that memory does not mark complete, using the Repair
 * ability. The action ends when the generator leaves view or is marked complete.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Ремонт генератора
/// </summary>
public class AI_RepairGenerator : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        // A held ToolBox is applied each time the ability is sought, before Repair is input.
        UseItem<ToolBox>();
        return NextAbility<Repair>(target);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.generators.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        return base.CheckTarget(target) && !IsComplete(target);
    }
}
}
