/*
 * Registry of UI panels, keyed by the full name of each panel's runtime type, that shows and hides
 * them as a group. RegisterAll collects panels and pop-up windows from the direct children of a
 * root object. Activate then shows exactly the requested panels and hides the rest, with some
 * exemptions. Those exemptions are the level-up and rewards panels, panels listed through
 * DoNotDeactivate for one call, and animated pop-ups. Animated pop-ups are swapped after the loop
 * so that at most one closes and one opens. The DoNotDeactivate and DoNotAnimate lists last for
 * the next Activate call only.
 */
using GameCore.UI.Common;
using UnityEngine;
using System;
using System.Collections.Generic;
using GameCore.UI.LevelUp;
using GameCore.UI.Rewards;

namespace GameCore.Common
{
    public class PanelPool : MonoBehaviour
    {
        /// <summary>
        /// One entry per type: registering a second panel of the same type replaces the first.
        /// </summary>
        Dictionary<String, MonoBehaviour> panel_pool = new Dictionary<string, MonoBehaviour>();
        /// <summary>
        /// Pop-ups also appear in panel_pool when they are root nodes. This dictionary only marks
        /// which keys get the deferred close and open handling.
        /// </summary>
        Dictionary<String, MonoBehaviour> pop_up_windows = new Dictionary<string, MonoBehaviour>();

        /// <summary>
        /// Both lists are filled by DoNotDeactivate and DoNotAnimate and cleared at the end of
        /// Activate(params Type[]), so they affect only the next such call.
        /// </summary>
        List<string> donotdeactivate = new List<string>();
        List<string> donotanimatewindow = new List<string>();

        /// <summary>
        /// Used only by DeactivateAll. Matching is by exact type, so subclasses of these types are
        /// not exempt.
        /// </summary>
        public static Type[] not_deactivate = new Type[] { typeof(AdsController) };

        public T Get<T>() where T : MonoBehaviour, UIRootNode
        {
            if (panel_pool != null)
            {
                string key = typeof(T).FullName;

                // A registered panel that has been destroyed compares equal to null under Unity
                // rules, so a destroyed panel returns null as well.
                if (panel_pool.ContainsKey(key) && panel_pool[key] != null)
                {
                    return (T)panel_pool[key];
                }
            }
            return null;
        }

        public MonoBehaviour GetByName(string name)
        {
            if (panel_pool != null)
            {
                if (panel_pool.ContainsKey(name) && panel_pool[name] != null)
                {
                    return panel_pool[name];
                }
                else
                {
                    UnityEngine.Debug.Log("PanelPool.GetByName failed for " + name);
                }
            }
            return null;
        }

        public void DeactivateAll()
        {
            foreach (MonoBehaviour mb in panel_pool.Values)
            {
                // This check runs before the null test below, on the managed object's type.
                if (IsNotDeactivated(mb.GetType()))
                    continue;
                if (mb != null && mb.gameObject != null && mb.gameObject.activeSelf)
                {
                    mb.gameObject.SetActive(false);
                }
            }
        }

        public void DoNotDeactivate(params Type[] panels)
        {
            foreach (Type p in panels)
            {
                donotdeactivate.Add(p.FullName);
            }
        }

        public void DoNotAnimate(params Type[] panels)
        {
            foreach (Type p in panels)
            {
                donotanimatewindow.Add(p.FullName);
            }
        }

        /// <summary>
        /// Panels not named here are hidden, unless one of the exemptions below applies. Hidden
        /// panels are never destroyed.
        /// </summary>
        public void Activate(params Type[] panels)
        {
            var panelNames = new List<string>();

            foreach (Type t in panels)
            {
                panelNames.Add(t.FullName);
            }

            // Reads both singletons on every call, so both panels must exist whenever Activate
            // runs.
            var forceNotDeactivateList = new List<string>()
            {
                UILevelUp.instance.GetType().FullName,
                UIRewards.instance.GetType().FullName
            };

            MonoBehaviour windowToClose = null;
            MonoBehaviour windowToOpen = null;

            foreach (string key in panel_pool.Keys)
            {
                if (forceNotDeactivateList.Contains(key))
                    continue;

                // A DoNotDeactivate panel is left as it is when unlisted, but is still shown when
                // it is listed.
                if (!panelNames.Contains(key) && donotdeactivate.Contains(key))
                    continue;

                // Animated pop-ups are not toggled in this loop; windowToClose and windowToOpen
                // are recorded and switched after it.
                if (pop_up_windows.ContainsKey(key) && !donotanimatewindow.Contains(key))
                {
                    if (panel_pool[key].gameObject.activeSelf)
                    {
                        // Each matching pop-up overwrites these variables, so only the last one
                        // seen in dictionary order is closed or opened.
                        windowToClose = panel_pool[key];
                    }

                    if (panelNames.Contains(key))
                    {
                        windowToOpen = panel_pool[key];
                    }
                }
                else
                { 
                    panel_pool[key].gameObject.SetActiveSafe(panelNames.Contains(key));
                }
            }

            // When the requested pop-up is already open, it is neither closed nor reopened, which
            // avoids restarting it.
            if (windowToClose != null && windowToClose != windowToOpen)
                windowToClose.gameObject.SetActiveSafe(false);
            if (windowToOpen != null)
                windowToOpen.gameObject.SetActiveSafe(true);

            donotdeactivate.Clear();
            donotanimatewindow.Clear();
        }

        /// <summary>
        /// Only switches the one panel on; other panels are left alone, and the exemption lists are
        /// not read or cleared.
        /// </summary>
        public void Activate<T>() where T : MonoBehaviour, UIRootNode
        {
            if (panel_pool != null)
            {
                string key = typeof(T).FullName;
                if (panel_pool.ContainsKey(key) && panel_pool[key] != null && !panel_pool[key].gameObject.activeSelf)
                {
                    panel_pool[key].gameObject.SetActive(true);
                }
            }
            else
            {
                UnityEngine.Debug.Log("PanelPool is null");
            }
        }

        public void ActivateSingle(Type panel)
        {
            if (panel_pool != null)
            {
                string key = panel.FullName;
                if (panel_pool.ContainsKey(key) && panel_pool[key] != null && !panel_pool[key].gameObject.activeSelf)
                {
                    panel_pool[key].gameObject.SetActive(true);
                }
            }
        }

        public void Register(MonoBehaviour panel)
        {
            if (panel_pool != null)
            {
                string key = panel.GetType().FullName;
                // The key is the runtime type, not the declared type, so Get<T> finds a subclass
                // instance only when T is that subclass.
                panel_pool[key] = panel;
            }
        }

        public void RegisterPopUp(MonoBehaviour panel)
        {
            if (pop_up_windows != null)
            {
                string key = panel.GetType().FullName;
                pop_up_windows[key] = panel;
            }
        }

        /// <summary>
        /// Only direct children of root are scanned. A child that has both components is registered
        /// as a root node and as a pop-up.
        /// </summary>
        public void RegisterAll(GameObject root)
        {
            for (int i = 0; i < root.transform.childCount; i++)
            {
                var obj = root.transform.GetChild(i).gameObject;

                var rootNode = obj.GetComponent<UIRootNode>() as MonoBehaviour;
                var popUpWindow = obj.GetComponent<UIPopUpWindow>() as MonoBehaviour;

                if (rootNode != null)
                {
                    Register(rootNode);
                }

                if (popUpWindow != null)
                {
                    RegisterPopUp(popUpWindow);
                }
            }
        }

        public bool IsNotDeactivated(Type st)
        {
            foreach (Type t in not_deactivate)
            {
                if (t == st)
                    return true;
            }
            return false;
        }
    }
}
