using GameCore.Common.Game.Abilities;
using GameCore.Data;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Применяет умение на цели 
/// </summary>
public class AI_AbilityPath : AIBaseAction {
    /// <summary>
    /// Целевой объект
    /// </summary>
    protected IMapObject target;

    /// <summary>
    /// Найденное usable умение
    /// </summary>
    protected BaseAbility ability;

    /// <summary>
    /// Countdown to the next ability lookup; starts at zero, so the first Process after a target is
    /// set refreshes at once.
    /// </summary>
    private float _repathTime;

    /// <summary>
    /// Интервал перерасчетов маршрута
    /// </summary>
    protected float repathTime = .5f;

    /// <summary>
    /// Ends as soon as the target is lost or stops meeting CheckTarget, for example when it leaves
    /// sight.
    /// </summary>
    public override bool finished => base.finished || !CheckTarget(target);

    public override bool Check() {
        return GetTarget() != null;
    }

    public override void Prepare() {
        target = GetTarget();

        CheckAbility();
    }

    /// <summary>
    /// The lookup itself sends the ability input, so this is both the retry and the re-aim.
    /// </summary>
    private void CheckAbility() {
        ability = GetAbility(target);
    }

    public override void Process() {
        base.Process();

        // While the ability is running nothing is re-requested, so a channelled use is not
        // restarted mid-way.
        if (ability != null && ability.inProcess) return;
        // A zero or negative interval turns off periodic retries entirely.
        if (repathTime <= 0) return;
        _repathTime -= Time.deltaTime;
        if (target == null) return;

        // An empty position means the object is gone from the map; clearing the target makes
        // finished report true.
        if (target.GetPosition().empty) {
            target = null;
            return;
        }

        // With the default interval of 0.5, the ability is re-requested about twice a second.
        if (_repathTime > 0) return;

        CheckAbility();
        _repathTime = repathTime;
    }

    /// <summary>
    /// Получение умения
    /// </summary>
    /// <param name="target">Целевой объект</param>
    protected virtual BaseAbility GetAbility(IMapObject target) {
        return NextAbility<BaseAbility>(target);
    }

    /// <summary>
    /// Проверка целевого объекта
    /// </summary>
    protected virtual IMapObject GetTarget() {
        return null;
    }

    /// <summary>
    /// Проверка требований к объекту
    /// </summary>
    /// <param name="target">Объект</param>
    protected virtual bool CheckTarget(IMapObject target) {
        // Ability targets must be in sight, not just remembered.
        return target != null && IsSeen(target);
    }
}
}
