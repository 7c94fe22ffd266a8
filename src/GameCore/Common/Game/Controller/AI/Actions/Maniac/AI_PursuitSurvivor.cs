/*
 * Chases a survivor, preferring the player of the first live step in controller.steps. Otherwise
 * it takes the first survivor in Normal, Adrenaline or Wounded state. Check requires that target
 * to be in sight. Once running, the action ends when the target is lost, movement stops, or the
 * target stays unseen for unseenTime seconds.
 */
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions.Maniac {
/// <summary>
/// Преследует выжившего
/// </summary>
public class AI_PursuitSurvivor : AI_Move {
    /// <summary>
    /// Seconds left before an unseen target is given up. It falls by deltaTime each Process call
    /// and is reset to unseenTime on any call where the target is visible.
    /// </summary>
    private float _unseenEscapeTime;

    private bool _isSeen;

    public float unseenTime = 5;

    public override bool finished => base.finished || _unseenEscapeTime <= 0;

    public override void Init(AIController controller) {
        base.Init(controller);

        // Set after base.Init, so the pursuit repaths every 0.3 seconds instead of AI_Move's 0.5.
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
        base.Process();

        _isSeen = IsSeen(target);

        _unseenEscapeTime -= Time.deltaTime;
        if (_isSeen) _unseenEscapeTime = unseenTime;
    }

    protected override IMapObject GetTarget() {
        // Steps count only with positive time and a target that passes CheckTarget.
        Step step = controller.steps.FirstMatch(CheckStep);
        return step == null ? GameLogic.survivors.FirstMatch(CheckTarget) : step.player;
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;
        return base.CheckTarget(target) && other.CheckState(
            PlayerState.Normal,
            PlayerState.Adrenaline,
            PlayerState.Wounded);
    }

    private bool CheckStep(Step step) {
        return step.time > 0 && CheckTarget(step.player);
    }
}
}
