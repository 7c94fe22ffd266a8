using System;
using GameCore.Prefabs;
using GameCore.UI.Map;
using UnityEngine;

namespace GameCore.Data
{
    /// <summary>
    /// Per-level settings and prefabs, placed on the map. states.states is indexed by PlayerState.
    /// </summary>
    public class LevelData : MonoBehaviour
    {
        [Serializable]
        public class StateData
        {
            /// <summary>
            /// Prefix of the effect parameters for this state, e.g. "wounded" for "wounded.speed".
            /// </summary>
            public string name;
            public float speed;
            public float duration;
        }

        [Serializable]
        public class StateList
        {
            public StateData[] states;
        }

        public Steps steps;
        public StateList states;
        public DropView drop;
        public GameObject FollowPlayer;
        public float doorOpenTime;
        public float deathTime;
    }
}
