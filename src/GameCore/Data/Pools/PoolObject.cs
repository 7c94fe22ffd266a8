/*
 * Reuses instances of T through one static list per T. FromPool returns the first instance not
 * marked in use, or creates, initializes and stores a new one. FromPool does not mark the
 * instance; callers Lock it to claim it and Unlock it to give it back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Data.Pools
{
    public class PoolObject<T> where T : PoolObject<T>, new()
    {
        private static List<T> pool = new List<T>();

        private bool inUse = false;

        public static T FromPool()
        {
            for (int i = 0, count = pool.Count; i < count; i++)
            {
                var pooled = pool[i];
                if (!pooled.inUse)
                    return pooled;
            }
            var newT = new T();
            newT.Init();
            pool.Add(newT);
            return newT;
        }

        public bool isLocked { get { return inUse; } }

        protected virtual void Init() { }

        public void Lock()
        {
            inUse = true;
        }

        public void Unlock()
        {
            inUse = false;
        }
    }
}
