/*
 * Shows the map to a carrier that has the BestialFlair skill or holds a Map item, applying a map
 * effect with mapDistance for the ability's duration. The effect is removed early when the carrier
 * moves or when the ability is cancelled. The ability needs no target and counts as done at once.
 */
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Skills;
using GameCore.Data;
using GameCore.Server.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Map = GameCore.Common.Game.Items.Map;

namespace GameCore.Common.Game.Abilities
{
    public class ShowMap : BaseAbility
    {
        public float mapDistance;
        /// <summary>
        /// Subscription to the carrier's moved cell, kept so that the next use can dispose of it
        /// before creating a new one.
        /// </summary>
        private System.IDisposable moveListener;

        public ShowMap(AbilityData data) : base(data) {}

        public override bool interactable
        {
            get { return false; }
        }

        public override bool special
        {
            get { return true; }
        }

        public override bool active
        {
            get
            {
                var bestialFlair = carrier.GetSkill<BestialFlair>();
                return bestialFlair != null || carrier.GetItem<Map>(false) != null;
            }
        }

        protected override IEnumerator ProcessInner()
        {
            EffectProcessor.ApplyEffect(carrier, new MapEffect(mapDistance), duration);
            // The previous use's listener is released, so one listener closes the map.
            if (moveListener != null) moveListener.Dispose();
            // Only a true value of moved closes the map; a false update leaves the effect running.
            moveListener = carrier.moved.ListenUpdates(val => { if (val) EffectProcessor.RemoveEffect<MapEffect>(carrier); });
            yield break;
        }

        protected override void CancelInner()
        {
            EffectProcessor.RemoveEffect<MapEffect>(carrier);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            return true;
        }

        public override bool CheckDone(IMapObject target)
        {
            return true;
        }
    }
}
