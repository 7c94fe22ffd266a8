/*
 * Attaches effects to a player's effect list, and finds or removes them by type. ApplyEffect sets
 * the carrier before Start, so that the effect's later Dispose removes it from the right list.
 */
using GameCore.Data;
using GameCore.Server.Game;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Common.Game.Effects
{
    public static class EffectProcessor
    {
        public static void ApplyEffect(PlayerObject carrier, BaseEffect effect, float duration = 0f, float delay = 0f)
        {
            effect.carrier = carrier;
            effect.Start(duration, delay);
            carrier.effects.Add(effect);
        }

        public static bool HasEffect<T>(PlayerObject carrier) where T : BaseEffect
        {
            return carrier.effects.OfType<T>().Any();
        }

        public static void CancelEffect<T>(PlayerObject carrier) where T : BaseEffect
        {
            // The matches are copied first because each Cancel removes its effect from
            // carrier.effects during the loop.
            carrier.effects.OfType<T>().ToList().ForEach(val => val.Cancel());
        }

        internal static void RemoveEffect(PlayerObject carrier, BaseEffect effect)
        {
            if (!carrier.effects.Contains(effect))
            {
                return;
            }

            carrier.effects.Remove(effect);
        }

        internal static void RemoveEffect<T>(PlayerObject carrier) where T : BaseEffect
        {
            // Drops only the first match from the list. Unlike CancelEffect, it neither revokes
            // the effect nor stops its timer.
            var effect = carrier.effects.OfType<T>().FirstOrDefault();
            if(effect == null)
            {
                return;
            }

            RemoveEffect(carrier, effect);
        }
    }
}
