/*
 * Lazily creates one component per requested type on this GameObject and caches it by the type's
 * full name. Later requests for the same type return the cached instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameCore.Common
{

    public class RequestPool : MonoBehaviour
    {
        Dictionary<string, MonoBehaviour> request_pool = new Dictionary<string, MonoBehaviour>();


        public T GetRequest<T>() where T : MonoBehaviour
        {
            if (request_pool != null)
            {
                string key = typeof(T).FullName;

                if (request_pool.ContainsKey(key))
                {
                    // A cached component that has since been destroyed is still returned from the
                    // cache, because the entry is never removed.
                    return request_pool[key] as T;
                }
                else
                {
                    T component = this.gameObject.AddComponent<T>();
                    request_pool.Add(key, component);
                    return component;
                }
            }
            return null;
        }
    }
}
