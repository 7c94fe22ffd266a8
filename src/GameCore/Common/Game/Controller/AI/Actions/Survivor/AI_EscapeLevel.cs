using System.Linq;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Покинуть уровень
/// </summary>
public class AI_EscapeLevel : AI_Move {
    public override bool Check() {
        return base.Check() && GameLogic.powerOn.value;
    }

    protected override IMapObject GetTarget() {
        // The nearest exit is chosen; none once the level has ended and cleared them.
        return GameLogic.exits.OrderBy(val => val.Distance(player)).FirstOrDefault();
    }
}
}
