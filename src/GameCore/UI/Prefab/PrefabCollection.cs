/*
 * Indexes each GameObject carrying a PrefabObject under its own hierarchy by that component's id,
 * and serves them through static GetPrefab lookups by id or by component type. Awake fills the id
 * map and then publishes itself as the single static instance. Type lookups scan the id map and
 * cache the first match per type name. Both lookups log an error and return null when there is no
 * instance or no match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.Prefab
{
    public class PrefabCollection : MonoBehaviour
    {
        private static PrefabCollection instance;
        private Dictionary<string, GameObject> collection = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> collection_types = new Dictionary<string, GameObject>();
        private void Awake()
        {
            // FindAll includes the root itself; entries with an empty id are skipped, and for a
            // duplicate id the first one found is kept.
            var set = FindAll(gameObject);
            foreach (var obj in set)
            {
                PrefabObject tobj = obj.GetComponent<PrefabObject>();
                if (!string.IsNullOrEmpty(tobj.id) && !collection.ContainsKey(tobj.id))
                    collection.Add(tobj.id, obj);
            }

            instance = this;
        }

        public static GameObject GetPrefab(string id)
        {
            if (instance != null && instance.collection.ContainsKey(id))
            {
                return instance.collection[id];
            }
            Debug.LogErrorFormat("Prefab collection can't find element {0}", id);
            return null;
        }

        /// <summary>
        /// Returns the first registered object with a T component, in dictionary enumeration order,
        /// and caches it by the type's full name, so later calls return that same object even if
        /// others also match.
        /// </summary>
        public static GameObject GetPrefab<T>()
        {
            string idType = typeof(T).FullName;
            if (instance != null)
            {
                if (instance.collection_types.ContainsKey(idType))
                {
                    return instance.collection_types[idType];
                }

                foreach (var obj in instance.collection.Values)
                {
                    T t = obj.GetComponent<T>();

                    // Compared as an engine object: the editor returns a stand-in for a missing component.
                    if ((t as Object) != null)
                    {
                        instance.collection_types.Add(idType, obj);

                        return obj;
                    }
                }
            }
            
            Debug.LogErrorFormat("PrefabCollection can't find element type {0}", idType);
            return null;
        }

        /// <summary>
        /// Depth-first, parent before children, so the order follows the hierarchy.
        /// </summary>
        private List<GameObject> FindAll(GameObject root)
        {
            List<GameObject> res = new List<GameObject>();
            PrefabObject tpo = root.GetComponent<PrefabObject>();
            if (tpo != null)
            {
                res.Add(tpo.gameObject);
            }
            for (int i = 0; i < root.transform.childCount; i++)
            {
                res.AddRange(FindAll(root.transform.GetChild(i).gameObject));
            }
            return res;
        }
    }
}
