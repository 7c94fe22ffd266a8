/*
 * Runs a special, non-interactable ability that only carriers with the Madness skill can use. It
 * recovers at once, signals the chainsaw start, waits the prepare time, and then, for the
 * ability's duration, applies a speed effect on the "normal" state and a chainsaw effect and plays
 * the attack sound.
 */
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using GameCore.Tools.Physic;
using System.Collections;
using UnityEngine;

namespace GameCore.Common.Game.Abilities
{
    public class Chainsaw : BaseAbility
    {
        public float speed;

        public Chainsaw(AbilityData data) : base(data) {}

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
            get { return carrier.GetSkill<Common.Game.Skills.Madness>() != null; }
        }

        public override bool allowMovement
        {
            get { return true; }
        }

        protected override IEnumerator ProcessInner()
        {
            // Recover comes before the wait, unlike BaseHit, which recovers after preparing.
            Recover();
            carrier.specialActionStream.Send("StartChainsaw");
            yield return new WaitForSeconds(prepare);

            EffectProcessor.ApplyEffect(carrier, new SpeedModifyEffect(speed, new string[] { "normal" }), duration);
            // Hit reads this effect to choose the flag it passes with its Damage input.
            EffectProcessor.ApplyEffect(carrier, new ChainsawEffect(), duration);
            carrier.soundStream.Send(AudioList.Attack, 0);
        }

        /// <summary>
        /// Any target is accepted, including null.
        /// </summary>
        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            return true;
        }
    }
}
