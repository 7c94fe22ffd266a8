/*
 * Autocast special ability for carriers with the FavoriteCleaver skill that throws a knife at a
 * survivor in the Normal state. Prepare plays a knife sound, plays the throw action, waits half a
 * second and launches a knife at speed 18. After BaseHit's wait, the hit lands only on a
 * successful chance roll; it then slows and poisons the survivor and signals the hit.
 */
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools.Physic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class ThrowKnife : BaseHitAutocast
    {
        public float chance;
        /// <summary>
        /// These fields hide the inherited duration and speed. The effects below read these fields,
        /// while BaseHit's wait reads the inherited speed.
        /// </summary>
        public float duration;
        public float speed;

        public ThrowKnife(AbilityData data) : base(data)
        {
            // Set on construction; CheckCarrier refuses use whenever this flag is false.
            isActiveAutocast = true;
        }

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
            get { return carrier.GetSkill<Common.Game.Skills.FavoriteCleaver>() != null; }
        }

        public override bool allowMovement
        {
            get { return false; }
        }

        protected override IEnumerator Prepare()
        {
            var survivor = (PlayerObject)target;
            survivor.soundStream.Send(AudioList.AttackKnife, 0.7f);

            carrier.specialActionStream.Send("Throw");
            yield return new WaitForSeconds(0.5f);
            FlyingObject.Create("Knife", carrier, target, 18, 0.1f);
        }

        protected override void HitResult()
        {
            if (GameLogic.random.RollWithChance(chance) == false)
                return;

            var survivor = (PlayerObject)target;
            // The speed effect lists "normal", "adrenaline" and "wounded", while the poison effect
            // lists only "normal" and "wounded". Both effects last for duration.
            EffectProcessor.ApplyEffect(survivor, new SpeedModifyEffect(speed, new string[] { "normal", "adrenaline", "wounded" }), duration);
            EffectProcessor.ApplyEffect(survivor, new PoisonKnifeEffect(speed, new string[] { "normal", "wounded" }), duration);

            carrier.hitStream.Send(survivor);
            survivor.damageStream.Send("Poison");
        }

        public override bool CheckCarrier(bool forUse = false)
        {
            if (isActiveAutocast == false)
                return false;
            return base.CheckCarrier(forUse);
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var player = (PlayerObject)target;
            // The one-element array limits targets to the Normal state, unlike Hit, which also
            // accepts Adrenaline and Wounded.
            return base.CheckTarget(player, checkDistance) && player.CheckState(new PlayerState[] { PlayerState.Normal });
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }
}
