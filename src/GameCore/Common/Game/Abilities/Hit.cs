/*
 * Performs the basic melee hit against survivors in the Normal, Adrenaline or Wounded state. When
 * the wind-up ends, the distance is checked again. Out of range, it reports a cooldown failure and
 * stops. In range, it sends the hit and blood streams, inputs Damage with a flag that is set when
 * the carrier has a chainsaw effect, and reports success. Movement is allowed during the wind-up.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Server.Game;
using System.Collections.Generic;

namespace GameCore.Common.Game.Abilities
{
    public class Hit : BaseHit
    {
        public Hit(AbilityData data) : base(data) {}

        public override bool interactable
        {
            get { return false; }
        }

        public override bool allowMovement
        {
            get { return true; }
        }

        protected override void HitResult()
        {
            // The target may move away during the prepare wait, so range is checked again here.
            if (carrier.Distance(target) > range)
            {
                carrier.specialActionStream.Send("CooldownFail");
                return;
            }

            var survivor = (PlayerObject)target;
            carrier.hitStream.Send(survivor);
            survivor.damageStream.Send("Blood");
            if (carrier.HasEffect<ChainsawEffect>())
                ActionManager.Input(carrier, survivor, ActionManager.PlayerAction.Damage, true);
            else
                ActionManager.Input(carrier, survivor, ActionManager.PlayerAction.Damage, false);
            carrier.specialActionStream.Send("CooldownSuccess");
        }

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var survivor = (PlayerObject)target;
            return base.CheckTarget(survivor, checkDistance) && survivor.CheckState(PlayerState.Normal, PlayerState.Adrenaline, PlayerState.Wounded);
        }

        protected override List<IMapObject> GetTargets()
        {
            return GameLogic.survivors.ConvertAll<IMapObject>(val => val);
        }
    }
}
