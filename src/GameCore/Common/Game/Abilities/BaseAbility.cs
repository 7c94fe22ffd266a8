/*
 * Lets a player carry out a timed action on map objects, with the work run as coroutines on
 * ActionManager.Instance. Activate binds the carrier, registers the ability, fills the allowed
 * carrier states and hooks the cooldown countdown to the game timer, so it must run before
 * anything else. Analyze checks every object from GetTargets: auto (or forced) abilities cache a
 * pass/fail per physics step and trigger on a pass, while interactive ones publish a status on
 * carrier.abilityStream. Trigger starts Process, which waits out the cooldown, resets it, runs the
 * subclass ProcessInner and repeats only for repeatable abilities. Subclasses supply CheckTarget,
 * CheckDone, GetTargets and ProcessInner.
 */
namespace GameCore.Common.Game.Abilities
{
    using GameCore.Data;
    using GameCore.Data.Pools;
    using GameCore.Server.Game;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class BaseAbility
    {
        public BaseAbility(AbilityData data) { ability = data; }

        /** active ability regardless of its cooldown or other restrictions (may be noninteracive) */
        public virtual bool active { get { return true; } }
        public virtual bool showWhenDisabled { get { return false; } }
        public virtual string disabledText { get { return string.Empty; } }
        /** active ability interactive by player but may be blocked by target state. */
        public virtual bool interactable { get { return true; } }
        public virtual bool checkVisibility { get { return true; } }
        public virtual bool special { get { return false; } }
        public virtual bool allowMovement { get { return false; } }
        public virtual bool repeatable { get { return false; } }

        public virtual ICell<float> GetProgressCell(IMapObject target) { return null; }

        /// <summary>
        /// Remaining cooldown as a fraction of prepare + cooldown, e.g. prepare 1, cooldown 3 and 2
        /// seconds left gives 0.5.
        /// </summary>
        public ICell<float> cooldownCell { get { return cooldownTime.Select((val) => val / (prepare + cooldown)); } }

        /// <summary>
        /// Per-target results stay valid while Time.fixedTime is unchanged, so repeated Analyze
        /// calls in one physics step reuse them.
        /// </summary>
        private float lastCacheTime;
        private Dictionary<IMapObject, bool> cacheAnalyzeForceAbility = new Dictionary<IMapObject, bool>();

        /// <summary>
        /// Set by Trigger and cleared at the end of Process or by Cancel; while true Trigger
        /// refuses and CheckCarrier(true) fails.
        /// </summary>
        public bool busy
        {
            get;
            private set;
        }
        public bool inProcess
        {
            get;
            private set;
        }
        
        public bool isActiveAutocast;
        public int skillId;
        public int skillLevel;
        public AbilityData ability;
        public PlayerObject carrier;
        public IMapObject target;
        public float range;

        public EmptyStream triggerStream = new EmptyStream();

        public float duration;
        public float prepare;
        /// <summary>
        /// Divides both the cooldown wait and the cooldown reset in Process.
        /// </summary>
        public float speed = 1;
        public Stream<float> recoverStream = new Stream<float>();
        public float recover;
        public float cooldown;
        public EmptyStream interruptedStream = new EmptyStream();
        public EmptyStream doneStream = new EmptyStream();
        /// <summary>
        /// Filled by SetAllowedStates during Activate; overrides that skip the base call replace
        /// the default set entirely.
        /// </summary>
        protected List<PlayerState> carrierAllowedStates = new List<PlayerState>();

        /// <summary>
        /// Kept so Cancel can stop both coroutines.
        /// </summary>
        private Coroutine mainCoro;
        private Coroutine innerCoro;
        
        /// <summary>
        /// Decremented by the game timer's diff and may go below zero; CheckAbility treats any
        /// value &lt;= 0 as ready.
        /// </summary>
        protected Cell<float> cooldownTime = new Cell<float>();
		private ConnectionCollector tails = new ConnectionCollector();

        /**
         * @param forceAuto если true то способность проверяется как будто она авто - 
         * не триггерит ее значением false.
         */
        public bool Analyze(bool forceAuto = false, bool useIt = true)
        {
            var targets = GetTargets();
            var targetsCount = targets.Count;
            var analyzed = false;
            // The loop does not stop at the first success, so every target is evaluated and, on
            // the interactive path, each gets its own status message.
            for (int i = 0; i < targetsCount; i++) if (AnalyzeAbilityTarget(targets[i], forceAuto, useIt)) analyzed = true; 
            return analyzed;
        }

        public bool AnalyzeAbilityTarget(IMapObject tar, bool forceAuto, bool useIt = true)
		{
			if (ability.auto || forceAuto)
            {
                // The cache is cleared when the physics time advances.
                if (Time.fixedTime > lastCacheTime)
                {
                    cacheAnalyzeForceAbility.Clear();
                    lastCacheTime = Time.fixedTime;
                }
                if (!cacheAnalyzeForceAbility.ContainsKey(tar))
                {
                    // forUse true makes a busy ability fail here.
                    var res = this.active && CheckCarrier(true) && CheckTarget(tar, true);
                    cacheAnalyzeForceAbility.Add(tar, res);
                }
                var result = cacheAnalyzeForceAbility[tar];

                if (result)
                {
                    // With useIt false the result is only reported, and nothing is started.
                    if (useIt)
                    {
                        this.SetTarget(tar);
                        this.Trigger();
                    }
                }
                return result;
            }
            else
            {
                if (this.interactable)
                {
                    var active = this.active;
                    // No forUse, so a busy ability still counts as usable; checkDistance false
                    // makes CheckRange use the fixed radius of 5 instead of range.
                    var use = CheckCarrier() && CheckTarget(tar, false);

                    // Precedence: IsDone, then Active while busy, then Available, then NotReady
                    // only for showWhenDisabled abilities with a usable target; anything else
                    // stays OutOfReach.
                    var status = AbilityStatus.OutOfReach;
                    if (CheckDone(tar)) status = AbilityStatus.IsDone;
                    else if (busy && use) status = AbilityStatus.Active;
                    else if (active && use) status = AbilityStatus.Available;
                    else if (showWhenDisabled)
                    {
                        if (use) status = AbilityStatus.NotReady;
                    }

                    // The pooled result is locked before it is filled and unlocked after the Send.
                    var res = PoolObject<AbilityCheckResult>.FromPool();
                    res.Lock();
                    res.ability = this;
                    res.target = tar;
                    res.status = status;
                    carrier.abilityStream.Send(res);

                    res.Unlock();
                    // The return value ignores the status and depends only on active and use.
                    return active && use;
                }
                else return false;
			}
		}
        
        public bool Trigger()
        {
            // Refuses while busy, when the target fails the full range check, or while cooldown is
            // above zero.
            if (this.busy || !this.CheckTarget(this.target, true) || !this.CheckAbility()) return false;

            this.busy = true;
            // StartCoroutine runs Process up to its first yield before returning, so
            // abilityStartStream fires before triggerStream.
            this.mainCoro = ActionManager.Instance.StartCoroutine(this.Process());
			this.triggerStream.Send();
            this.inProcess = true;
            return true;
        }

		protected virtual void SetAllowedStates() { carrierAllowedStates.Add(PlayerState.Normal); carrierAllowedStates.Add(PlayerState.Adrenaline); carrierAllowedStates.Add(PlayerState.Wounded); }

        public void Activate(PlayerObject carrier)
        {
            this.carrier = carrier;
            carrier.abilities.Add(this);
            SetAllowedStates();
            // Each timer tick subtracts its diff from the remaining cooldown.
            GameLogic.gameTimer.time.diff.Listen(val => { cooldownTime.value -= val; }, Priority.Normal);
        }

        public void SetTarget(IMapObject target)
        {
            // An invalid or out-of-range target is ignored and the previous target is kept.
            if (!CheckTarget(target, true)) return;
            this.target = target;
        }

        public void SpeedUp()
        {
            // Half the time, the subclass hook gets a small boost of progress.
            if (GameLogic.random.RollFiftyFifty()) this.SpeedUp(0.005f, 0.01f);
            // The new speed is 1 + min(old + 0.1, 1) * 0.2; old 0 gives 1.02, and any old value of
            // 0.9 or more gives 1.2.
            carrier.abilitySpeed.value = 1 + Mathf.Min(carrier.abilitySpeed.value + 0.1f, 1) * 0.2f;
        }
        protected virtual void SpeedUp(float delta, float visualDelta = 0) { }

        protected void Recover()
        {
            recoverStream.Send(recover);
        }

        public void Cancel()
		{
			// The inner coroutine is stopped first. Neither interruptedStream nor doneStream
			// fires, and the cooldown is left as it is.
			if (this.innerCoro != null) { ActionManager.Instance.StopCoroutine(this.innerCoro); this.innerCoro = null; }
            if (this.mainCoro != null) { ActionManager.Instance.StopCoroutine(this.mainCoro); this.mainCoro = null; }
			this.CancelInner();
			
            this.busy = false;
            this.inProcess = false;
            this.tails.Dispose();
        }

        protected virtual void CancelInner() { }
        
        /// <summary>
        /// With process true, the carrier must also not have moved unless allowMovement is set.
        /// ProcessInner loops call this every frame.
        /// </summary>
        public bool Check(bool process = true) { return CheckCarrier() && CheckAbility() && CheckTarget(target, true) && (!process || allowMovement || CheckMovement()); }
        public virtual bool CheckCarrier(bool forUse = false) { return (!forUse || !busy) && carrier.CheckState(carrierAllowedStates) && !carrier.HasEffect<Effects.StunEffect>(); }
        public bool CheckMovement() { return !carrier.moved.value; }
        public bool CheckAbility() { return cooldownTime.value <= 0; }

		public bool CheckRange(IMapObject target, bool overrideDistance = false)
		{
            // Visibility is checked before distance.
            if (checkVisibility && !carrier.GetVisible(target)) return false;
            var dist = overrideDistance ? 5 : range;
			return carrier.Distance(target) <= dist;
		}
        public virtual bool CheckTarget(IMapObject target, bool checkDistance) { return target != null && CheckRange(target, !checkDistance); }
        /// <summary>
        /// Only requires a target; subclasses add their completion state.
        /// </summary>
        public virtual bool CheckDone(IMapObject target) { return target != null; }

        protected virtual List<IMapObject> GetTargets()
        {
            var targets = new List<IMapObject>();
            targets.Add(carrier);
            return targets;
        }

        private IEnumerator Process()
        {
            carrier.abilityStartStream.Send(this);
            var isRepeat = false;
            // After the first inner run, the loop continues only for repeatable abilities, and
            // every pass re-checks the target.
            while (CheckTarget(target, true) && (!isRepeat || repeatable))
            {
				// cooldown between targets
				if (cooldownTime.value > 0)
				{
					// After waiting, continue re-checks the target before the cooldown is reset.
					yield return new WaitForSeconds(cooldownTime.value / speed);
					continue;
				}
                else
                {
                    // The cooldown is reset before ProcessInner runs, so it counts down during the
                    // work; prepare 1 and cooldown 2 at speed 1 gives 3 seconds.
                    this.cooldownTime.value = (prepare + cooldown) / speed;

    				// prepare
					this.innerCoro = ActionManager.Instance.StartCoroutine(ProcessInner());
    				yield return this.innerCoro;
                    isRepeat = true;
				}
            }
            this.busy = false;
            this.inProcess = false;
            // interruptedStream fires on every normal exit, and doneStream only when the target
            // reached its completion state.
            this.interruptedStream.Send();
            if (CheckDone(target)) this.doneStream.Send();
        }


        protected virtual IEnumerator ProcessInner() { yield break; }

        public void Dispose() { Cancel(); carrier.abilities.Remove(this); }
    }
}
