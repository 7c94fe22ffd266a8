/*
 * Shows a repairable generator: a not-working particle effect while it is unrepaired, and a
 * looping hum with a small shake once it is repaired. FixedUpdate polls the Generator data's
 * repaired flag each physics step and switches between the two states. It uses isAddedSound and
 * soundSource so the loop starts once and stops when the flag goes false. Assigning generator
 * copies anchors and plays a hit sound on each hit. As with the gate, EnableWalkability needs
 * DisableWalkability to have built the update object first.
 */
using GameCore.Common.AudioSystem;
using Particles;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools.Physic;
using GameCore.UI.Prefab;
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameCore.Common.Game.Objects
{
    public class GeneratorController : MonoBehaviour
    {
        #region Data

        private Generator _generator;
        public Generator generator
        {
            set
            {
                _generator = value;
                _generator.anchors = GetComponentsInChildren<AnchorPoint>().Select(val => val.position).ToList();
                _generator.hitStream.Listen(val =>
                {
                    AudioManager.Play(AudioList.AttackBit);
                    AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
                });
            }
        }

        #endregion
        public new Collider collider;
        private bool isAddedSound;
        private GeneratorEffectsController effect;
        private AudioSource soundSource;
        private GraphUpdateObject _graphUpdate;

        private void Start()
        {
            // Keyed by the SpawnPoint on this same object, not on a child; a duplicate key throws.
            generators.Add(GetComponent<SpawnPoint>(), this);
            effect = PrefabObject.InstantiatePrefab("effect_GeneratorNotWorking", transform).GetComponent<GeneratorEffectsController>();
            effect.transform.gameObject.SetActiveSafe(true);
        }

        private void FixedUpdate()
        {
            if (_generator == null) return;
            if (!_generator.repaired.value)
            {
                // Clearing the flag lets AddSound start a new loop the next time the generator
                // becomes repaired.
                isAddedSound = false;
                if (soundSource != null)
                {
                    soundSource.Stop();
                    soundSource = null;
                }
                if(effect != null) effect.Play();
                return;
            }
            if(effect != null) effect.Stop();
            // Each step picks a fresh x tilt within ±0.5 degrees, which produces a running jitter.
            transform.localRotation = Quaternion.Euler(Vector3.right * (UnityEngine.Random.value - 0.5f)*1f);
            AddSound();
        }

        private void AddSound()
        {
            if (isAddedSound) return;
            isAddedSound = true;
            AudioManager.Play(AudioList.MenuClick);
            AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
            // Keeps the source AudioManager just used so FixedUpdate can stop the loop later;
            // pitch 2 plays it an octave up.
            soundSource = AudioManager.lastUsedSource;
            soundSource.loop = true;
            soundSource.pitch = 2f;
        }

       
        private void Update()
        {

        }

        public void ForceRepair( float value = 1f )
        {
            if (_generator == null) return;
            // Repairs on behalf of a newly created PlayerObject; value defaults to 1.
            _generator.RepairByCharacter(new PlayerObject(), value);
        }

        public static Dictionary<SpawnPoint, GeneratorController> generators = new Dictionary<SpawnPoint, GeneratorController>();

        public void EnableWalkability()
        {
            _graphUpdate.setWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }

        public void DisableWalkability()
        {
            var bounds = collider.bounds;
            // Pads the collider bounds by 0.3 before marking that area unwalkable in the A* graph.
            bounds.Expand(.3f);
            _graphUpdate = new GraphUpdateObject(bounds);
            _graphUpdate.setWalkability = false;
            _graphUpdate.modifyWalkability = true;
            AstarPath.active.UpdateGraphs(_graphUpdate);
        }
    }
}
