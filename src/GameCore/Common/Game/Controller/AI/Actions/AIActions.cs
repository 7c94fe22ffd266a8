/*
 * Holds survivor and maniac action lists; at Start each list collects the AIBaseAction components
 * in its children, sorted by descending priority.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Common.Game.Controller.AI.Actions
{
    public class AIActions : MonoBehaviour
    {
        public AIActionsList survivorActions;
        public AIActionsList maniacActions;
    }

    
    public class AIActionsList : MonoBehaviour
    {
        [HideInInspector]
        public List<AIBaseAction> actions;

        void Start()
        {
            actions = GetComponentsInChildren<AIBaseAction>().OrderByDescending(act => act.priority).ToList();
        }
    }
}
