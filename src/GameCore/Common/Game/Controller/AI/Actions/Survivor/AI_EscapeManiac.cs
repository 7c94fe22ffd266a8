/*
 * Flees from the first maniac, and Check requires that maniac to be in sight. Each Process call
 * first tries a Grenade and an EnergyDrink. It then repaths every 0.3 seconds with a FleePath away
 * from the maniac. The action ends after unseenTime seconds without seeing it.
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
public class AI_EscapeManiac : AI_Move {
    /// <summary>
    /// Seconds left of not seeing the maniac before the escape counts as done; reset to unseenTime
    /// whenever the maniac is visible.
    /// </summary>
    private float _unseenEscapeTime;

    private bool _isSeen;

    public float distance = 15;

    public float unseenTime = 5;

    public override bool finished => base.finished || _unseenEscapeTime <= 0;

    public override void Init(AIController controller) {
        base.Init(controller);

        repathTime = .3f;
    }

    public override void Prepare() {
        base.Prepare();

        _unseenEscapeTime = unseenTime;
    }

    public override bool Check() {
        return IsSeen(GetTarget());
    }

    public override void Process() {
        // Items are tried on every Process call; UseItem returns false without effect when the
        // item is not held.
        UseItem<Grenade>();
        UseItem<EnergyDrink>();

        base.Process();

        _isSeen = IsSeen(target);

        _unseenEscapeTime -= Time.deltaTime;
        if (_isSeen) _unseenEscapeTime = unseenTime;
    }

    protected override void FindPath() {
        if (target == null) return;

        Vector3 from = player.GetPosition().Convert2DToTopDown();
        Vector3 to = target.GetPosition().Convert2DToTopDown();

        // The flee length is (int)distance times 1000. The default 15 gives 15000, and 15.7 would
        // also give 15000 because the cast truncates first.
        FleePath flee = FleePath.Construct(from, to, (int)distance * 1000);
        flee.aimStrength = 1;

        controller.Input(flee);
    }

    protected override IMapObject GetTarget() {
        return GameLogic.maniacs.FirstMatch(CheckTarget);
    }
}
}
