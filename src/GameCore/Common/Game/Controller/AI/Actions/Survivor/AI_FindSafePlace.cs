/*
 * Flees from the first maniac once fear reaches fearThreshold (0.7), and keeps going until fear
 * drops to 0.4 or below. Each Process call tries a Grenade and an EnergyDrink, penalises the area
 * around the maniac in memory, and then repaths with a FleePath.
 */
using System.Linq;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;
using Pathfinding;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Поиск безопасного места
/// </summary>
public class AI_FindSafePlace : AI_Move {
    public float fearThreshold = .7f;

    public float distance = 20f;

    public override bool finished => base.finished || player.state.fear.value <= .4f;

    public override void Process() {
        UseItem<Grenade>();
        UseItem<EnergyDrink>();

        controller.memory.SetPenalty(target.GetPosition(), 30, 1);
        base.Process();
        // Set after base.Process, so the reset on the first call still uses 0.5 seconds; later
        // intervals are one second.
        repathTime = 1f;
    }

    protected override void FindPath() {
        if (target == null) return;

        // Penalises memory around the player's own position before building the path.
        controller.memory.SetPenalty(player.GetPosition(), distance, 1);

        Vector3 from = player.GetPosition().HeightRaycast();
        Vector3 to = target.GetPosition().HeightRaycast();

        FleePath flee = FleePath.Construct(from, to, (int)distance * 1000);
        flee.aimStrength = .9f;
        // With the default distance of 20, the spread is 8000 and the flee length 20000.
        flee.spread = (int)(distance * 400f);

        controller.Input(flee);
    }

    public override bool Check() {
        return player.state.fear.value >= fearThreshold && base.Check();
    }

    protected override IMapObject GetTarget() {
        return GameLogic.maniacs.FirstMatch(CheckTarget);
    }
}
}
