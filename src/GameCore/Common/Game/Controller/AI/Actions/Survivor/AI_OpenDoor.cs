/*
 * Applies OpenDoor to the first gate in view that memory does not mark complete, only while
 * GameLogic.powerOn is set. It ends once that gate leaves view or becomes complete; power is not
 * rechecked while running.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Открывает ворота
/// </summary>
public class AI_OpenDoor : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        return NextAbility<OpenDoor>(target);
    }

    public override bool Check() {
        return GameLogic.powerOn.value && base.Check();
    }

    protected override IMapObject GetTarget() {
        return GameLogic.gates.FirstMatch(CheckTarget);
    }

    protected override bool CheckTarget(IMapObject target) {
        return base.CheckTarget(target) && !IsComplete(target);
    }
}
}
