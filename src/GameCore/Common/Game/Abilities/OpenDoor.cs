/*
 * Opens gates, and only while GameLogic.powerOn is true. Because showWhenDisabled is true, Analyze
 * reports NotReady rather than OutOfReach when the power is off but a gate is otherwise usable.
 * ProcessInner signals openStartStream once, then adds a per-frame delta to openProgress until
 * Check fails. CheckTarget rejects opened gates, so the loop ends once a gate opens.
 */
namespace GameCore.Common.Game.Abilities
{
    using GameCore.Data;
    using GameCore.Data.MapObjects;
    using GameCore.Data.Pools;
    using GameCore.Server.Game;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class OpenDoor : BaseAbility
    {
        public override bool active { get { return GameLogic.powerOn.value; } }
        public override bool showWhenDisabled { get { return true; } }
        public override string disabledText { get { return "Нет электричества"; } }

        public OpenDoor(AbilityData data) : base(data) { }

        public override ICell<float> GetProgressCell(IMapObject target) { return ((Gate)target).openProgress; }

		protected override IEnumerator ProcessInner()
		{
			ActionManager.Do(carrier, ActionManager.PlayerAction.SetActivity, PlayerActivity.Open);
            var gate = (Gate)target;
            gate.openStartStream.Send();
			while (Check(true))
			{
                // The delta is frame time divided by duration times the "openDoor.duration"
                // modifier (default 1).
                var delta = Time.deltaTime / (duration * carrier.GetModifier("openDoor.duration", 1));
				carrier.abilityProgressDeltaStream.Send(this, delta);
				// Progress is added directly to the gate's cell with no clamp here.
				gate.openProgress.value += delta;
				ActionManager.Act(this.carrier, this.target, ActionManager.PlayerAction.Unlock);
				yield return new WaitForEndOfFrame();
			}
		}		

        public override bool CheckTarget(IMapObject target, bool checkDistance)
        {
            var gate = (Gate)target;
            return base.CheckTarget(gate, checkDistance) && !gate.opened.value;
        }
        public override bool CheckDone(IMapObject target)
        {
            var gate = (Gate)target;
            return base.CheckDone(target) && gate.opened.value;
        }

        protected override List<IMapObject> GetTargets()
        {
			return GameLogic.gates.ConvertAll<IMapObject>(val => val);
        }
    }
}
