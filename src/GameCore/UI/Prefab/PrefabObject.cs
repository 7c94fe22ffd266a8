/*
 * Keeps a static map from id to GameObject and clones entries by id. Each object registers itself
 * in Awake, and the first InstantiatePrefab call also registers every child of the "Prefabs"
 * object beside the main menu, so inactive children are found too. An id keeps the first object
 * registered for it.
 */
using System.Collections.Generic;
using GameCore.UI.MainMenu;
using UnityEngine;

namespace GameCore.UI.Prefab
{
    public class PrefabObject : MonoBehaviour
    {
        public string id;

        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        static bool isInited = false;
        static void Init()
        {
            if (isInited)
                return;

            isInited = true;
            
            // Every child of "Prefabs" must carry a PrefabObject, or GetComponent returns null and
            // the call on it fails.
            foreach (Transform ch in UIMainMenu.instance.transform.parent.Find("Prefabs"))
            {
                PrefabObject po = ch.GetComponent<PrefabObject>();
                po.InitInstance();
            }
        }

        public static GameObject InstantiatePrefab(string id, Transform parent = null)
        {
            Init();

            if (!prefabs.ContainsKey(id))
                return null;

            // Unknown ids return null; clones have their PrefabObject component removed.
            var obj = Instantiate(prefabs[id], parent);

            Destroy(obj.GetComponent<PrefabObject>());

            return obj;
        }

        void InitInstance()
        {
            if (prefabs.ContainsKey(id))
                return;

            prefabs.Add(id, gameObject);
        }


        void Awake()
        {
            InitInstance();
        }
    }
}
