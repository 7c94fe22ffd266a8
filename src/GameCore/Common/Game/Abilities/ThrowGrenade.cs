/*
 * Throws the carrier's grenade at a maniac, using the grenade that the active check cached.
 * Prepare plays the throw action, starts the grenade's effect, clears the cache, waits a quarter
 * second, launches a flying object named after the item at speed 12, waits the flight time, and
 * then creates a flashlight at the target.
 */
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using GameCore.Tools.Physic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class ThrowGrenade : BaseHit
    {
        public Grenade grenade;

        public ThrowGrenade(AbilityData data) : base(data) {}

        public override bool active
        {
            get
            {
                grenade = carrier.GetItem<Grenade>(true) as Grenade;
                return grenade != null;
            }
        }

        public override bool interactable
        {
            get { return false; }
        }

        protected override IEnumerator Prepare()
        {
            carrier.specialActionStream.Send("Throw");

            var grenadePrefabName = grenade.item.name;
            grenade.InitEffect();
            // The item name is read before the grenade reference is cleared, because the launch
            // still needs it after the reference is gone.
            grenade = null;

            yield return new WaitForSeconds(0.25f);

            FlyingObject.Create(grenadePrefabName, carrier, target, 12f, 0f);

            // The flight time is distance over the launch speed of 12, so a target 6 units away
            // gives 0.5 seconds.
            var time = target.Distance(carrier) / 12f;
            yield return new WaitForSeconds(time);

            Flashlight.Create(target.GetPosition());
        }

        protected override void HitResult() {}

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.maniacs.ConvertAll<IMapObject>(val => val);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var maniac = (PlayerObject)target;
            return base.CheckTarget(maniac, checkDistance) && active;
        }
    }
}
