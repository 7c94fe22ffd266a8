/*
 * Lets a carrier use an energy drink it holds, with itself as the only target; using it just
 * starts the drink's effect.
 */
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class UseEnergyDrink : BaseAbility
    {
        public EnergyDrink energyDrink;

        public UseEnergyDrink(AbilityData data) : base(data) {}

        public override bool active
        {
            get
            {
                energyDrink = carrier.GetItem<EnergyDrink>(true) as EnergyDrink;
                // Besides holding a drink, the carrier must pass CheckTarget for whatever
                // FirstMatch returns from the maniac list. The held drink is read again on every
                // call, and ProcessInner uses this cached reference.
                return energyDrink != null && CheckTarget(GameLogic.maniacs.FirstMatch(null), true);
            }
        }

        public override bool interactable
        {
            get { return false; }
        }

        protected override IEnumerator ProcessInner()
        {
            energyDrink.InitEffect();
            yield break;
        }

        protected override List<IMapObject> GetTargets()
        {
            var targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }
    }
}
