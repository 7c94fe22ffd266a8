/*
 * Feeds AI_Move a random node from the controller's memory, wrapped in a new MapPoint so it can
 * serve as a map-object target.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Ищет игроков
/// </summary>
public class AI_Explore : AI_Move {
    protected override IMapObject GetTarget() {
        Point node = controller.memory.GetRandomNode();
        var point = new MapPoint();
        point.position = node;
        return point;
    }
}
}
