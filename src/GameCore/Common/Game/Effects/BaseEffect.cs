/*
 * A timed modifier carried by a player. Named parameters map to value cells, which GetValue reads
 * only while the effect is active and past its delay. Start subscribes to the game timer. Each
 * tick counts down the delay, calls Apply once, then counts down the duration. Dispose revokes the
 * effect, unsubscribes it and removes it from the carrier.
 */
using GameCore.Data;
using GameCore.Server.Game;
using System;
using System.Collections.Generic;

namespace GameCore.Common.Game.Effects
{
    public class BaseEffect
    {
        public PlayerObject carrier;

        /// <summary>
        /// Builds up across Start calls; zero or less makes the effect endless.
        /// </summary>
        public float duration;
        float delay;
        bool endless;
        IDisposable timerDisposable;
        bool applied;

        Dictionary<string, Cell<float>> values = new Dictionary<string, Cell<float>>();

        public BaseEffect()
        {
        }

        public BaseEffect(Cell<float> value, params string[] parameters)
        {
            AddParameters(value, parameters);
        }

        public float GetValue(string parameter)
        {
            // Inactive or delayed effects contribute 0, and so does any parameter the effect
            // lacks.
            if (!active || delay > 0f)
            {
                return 0f;
            }
            return !values.ContainsKey(parameter) ? 0f : values[parameter].value;
        }

        public bool active { get; private set; }
        
        void AddParameters(Cell<float> value, params string[] parameters)
        {
            foreach (var parameter in parameters)
            {
                AddParameter(parameter, value);
            }
        }

        /// <summary>
        /// Subclasses can change the key, for example by adding a suffix, or drop the parameter.
        /// </summary>
        protected virtual void AddParameter(string param, Cell<float> value)
        {
            values.Add(param, value);
        }
        
        internal virtual void Apply() { }
        internal virtual void Revoke() { }

        internal void Start(float duration, float delay)
        {
            if (active)
            {
                return;
            }

            // Added to any preset duration, so an effect with duration 3 that is started with 2
            // lasts 5.
            this.duration += duration;
            endless = this.duration <= 0f;
            this.delay += delay;
            timerDisposable = GameLogic.gameTimer.time.diff.Listen(Step, Priority.Normal);
            active = true;
        }
        
        internal void Cancel()
        {
            Dispose();
        }

        void Step(float delta)
        {
            // Endless effects ignore ticks and stay active until Cancel.
            if (endless || !active)
            {
                return;
            }

            if (delay > 0f)
            {
                delay -= delta;
                return;
            }

            if (!applied)
            {
                Apply();
                applied = true;
            }

            // Charges the delay overshoot to the duration. A delay of 0.1 and a 0.2 tick leave
            // delay at -0.1, and the next tick takes 0.1 off the duration before subtracting its
            // own delta.
            if (delay < 0f)
            {
                duration += delay;
                delay = 0f;
            }

            duration -= delta;
            if (duration <= 0f)
            {
                Dispose();
            }
        }

        void Dispose()
        {
            // This guard makes Dispose run once, whether it is reached by expiry or by Cancel.
            if (!active)
            {
                return;
            }

            Revoke();

            if (timerDisposable != null)
            {
                timerDisposable.Dispose();
                timerDisposable = null;
            }

            active = false;
            EffectProcessor.RemoveEffect(carrier, this);
        }
    }
}
