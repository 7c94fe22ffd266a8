/*
 * Lists every value of the enum type T as T; Enum.GetValues throws if T is not an enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Tools
{
    public static class EnumUtil
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
