/*
 * List helpers: one picks a random element using the game's shared random generator, and one finds
 * the first element that passes an optional predicate; both return default(T) when nothing fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Server.Game;

namespace GameCore.Tools
{
    public static class Extensions
    {
        public static T Random<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }

            // Uses the exclusive one-argument range, giving an index from 0 to Count - 1.
            var randomElementIndex = GameLogic.random.GetRandomFromRange(list.Count);

            return list[randomElementIndex];
        }

        public static T Random<T>(this IEnumerable<T> list)
        {
            // Copies the sequence into a list so the list overload can index it.
            return list.ToList().Random();
        }

        public static T FirstMatch<T>(this List<T> list, Func<T, bool> compareFunc = null)
        {
            var count = list.Count;

            for (var i = 0; i < count; i++)
            {
                var element = list[i];

                // A null predicate lets any element match, so the first element is returned.
                if (compareFunc == null || compareFunc(element))
                {
                    return element;
                }
            }

            return default(T);
        }
    }
}
