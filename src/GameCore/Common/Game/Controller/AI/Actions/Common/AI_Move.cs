/*
 * Moves the character toward a target chosen by GetTarget, which subclasses override; the base
 * returns null, so Check fails unless a subclass supplies one. Prepare fixes the target and sends
 * its position to the controller. Process then re-sends that position every repathTime seconds,
 * and drops the target once its position reports empty.
 */
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using Pathfinding;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит к выбранному объекту
/// </summary>
public class AI_Move : AIBaseAction {
    /// <summary>
    /// Целевой объект
    /// </summary>
    protected IMapObject target;

    /// <summary>
    /// Интервал перерасчетов маршрута
    /// </summary>
    protected float repathTime = .5f;

    /// <summary>
    /// Countdown to the next repath. It starts at zero, so the first Process call repaths at once
    /// and then resets it to repathTime.
    /// </summary>
    private float _repathTime;

    /// <summary>
    /// Finished when the target is lost or rejected, or when the controller is no longer following
    /// a path.
    /// </summary>
    public override bool finished => base.finished || !CheckTarget(target) || !isMoving;

    public override bool Check() {
        return GetTarget() != null;
    }

    public override void Prepare() {
        target = GetTarget();

        FindPath();
    }

    public override void Process() {
        base.Process();

        // A repathTime of zero or less switches repathing off entirely, including the
        // empty-position check below.
        if (repathTime <= 0) return;
        _repathTime -= Time.deltaTime;
        if (target == null) return;

        if (target.GetPosition().empty) {
            target = null;
            return;
        }

        if (_repathTime > 0) return;
        FindPath();
        _repathTime = repathTime;
    }

    /// <summary>
    /// Построение маршрута
    /// </summary>
    protected virtual void FindPath() {
        if (target != null)
            controller.Input(target.GetPosition());
    }

    /// <summary>
    /// Отбор целей
    /// </summary>
    protected virtual IMapObject GetTarget() {
        return null;
    }

    /// <summary>
    /// Проверка цели
    /// </summary>
    protected virtual bool CheckTarget(IMapObject target) {
        return target != null;
    }
}
}
