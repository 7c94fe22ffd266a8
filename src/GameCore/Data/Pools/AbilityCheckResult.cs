/*
 * A pooled record of an ability check: the ability, its target and the resulting status.
 */
using GameCore.Common.Game.Abilities;
using UnityEngine;

namespace GameCore.Data.Pools
{
    public class AbilityCheckResult : PoolObject<AbilityCheckResult>
    {
        public BaseAbility ability;
        public IMapObject target;
        public AbilityStatus status;
    }
}
