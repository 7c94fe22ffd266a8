/*
 * Defines a timed hit ability. It starts the Prepare coroutine alongside its own, waits the
 * prepare time scaled by speed, recovers, and then applies the subclass's HitResult.
 */
using GameCore.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class BaseHit : BaseAbility
    {
        public BaseHit(AbilityData data) : base (data) {}

        protected override IEnumerator ProcessInner()
        {
            ActionManager.Instance.StartCoroutine(Prepare());

            carrier.abilitySpeed.value = speed;
            // With prepare 1 and speed 2, the wait is 0.5 seconds.
            yield return new WaitForSeconds(prepare / speed);
            Recover();

            HitResult();
        }

        protected virtual IEnumerator Prepare()
        {
            carrier.attackStream.Send(target);
            yield break;
        }

        protected virtual void HitResult() {}
    }
}
