/*
 * Presents a map gate that opens once its Gate data reports opened, and blocks or frees the
 * matching area in the A* pathfinding graph. Assigning gate copies anchor positions and binds to
 * the opened flag. On true it restores walkability, plays the Open animation scaled to duration,
 * and drops the collider two seconds before the end. EnableWalkability reuses the
 * GraphUpdateObject that DisableWalkability builds, so DisableWalkability must run first.
 */
using GameCore.Common.Tools.TweenSafeManager;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools.Physic;
using Galvaro.Tools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCore.UI.Prefab;
using Pathfinding;

namespace GameCore.Common.Game.Objects
{
    public class GateController : MonoBehaviour
    {
        #region Data

        public new Collider collider;
        private Gate _gate;
        public Gate gate
        {
            set
            {
                _gate = value;
                _gate.anchors = GetComponentsInChildren<AnchorPoint>().Select(val => val.position).ToList();
                _gate.opened.Bind(val =>
                {
                    if (val)
                    {
                        EnableWalkability();
                        // Playback speed is 10/duration: the default of 10 gives 1, and a duration
                        // of 5 plays twice as fast.
                        animator.SetFloat("speed", 10f / duration);
                        animator.Play("Open");
                        // With the default duration this fires after 8 seconds.
                        Invoke("DisableCollider", duration - 2);
                    }
                });
            }
        }
        public float duration = 10f;
        public SpawnPoint spawn { get; private set; }
        #endregion
        public Animator animator;
        private GraphUpdateObject _graphUpdate;

        private void Start()
        {
            spawn = GetComponentInChildren<SpawnPoint>();
            gates.Add(spawn, this);
        }
        
        private void DisableCollider()
        {
            collider.enabled = false;
        }
        public void EnableWalkability()
        {
            _graphUpdate.setWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }

        public void DisableWalkability()
        {
            var bounds = collider.bounds;
            // Grows the bounds by 0.3 so the blocked area is slightly larger than the collider;
            // modifyWalkability must be true for setWalkability to take effect.
            bounds.Expand(.3f);
            _graphUpdate = new GraphUpdateObject(bounds);
            _graphUpdate.setWalkability = false;
            _graphUpdate.modifyWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }

        public static Dictionary<SpawnPoint, GateController> gates = new Dictionary<SpawnPoint, GateController>();
    }
}
