/*
 * A hit ability whose Prepare step does nothing, so no attack stream message is sent before the
 * hit lands.
 */
using GameCore.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class BaseHitAutocast : BaseHit
    {
        public BaseHitAutocast(AbilityData data) : base(data) {}

        protected override IEnumerator Prepare()
        {
            yield break;
        }
    }
}
