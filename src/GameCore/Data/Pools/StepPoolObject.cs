/*
 * A pooled footstep visual. Init spawns the step prefab once per pooled instance and starts an
 * endless per-frame coroutine that fades the sprite toward a target alpha while the object is
 * locked. CheckVisibility sets that target from our player's line of sight, Tick ages the step,
 * and SetAlpha returns the object to the pool once the step has expired and faded out.
 */
using GameCore.Common;
using GameCore.Data.MapObjects;
using GameCore.Prefabs;
using GameCore.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Data.Pools
{
    public class StepPoolObject : PoolObject<StepPoolObject>
    {
        public Step step;
        public GameObject gameObject;
        public SpriteRenderer sprite;
        public Material material;
        public float alphaDamping = 2f;

        private float _alpha;
        private float _targetAlpha;

        protected override void Init()
        {
            Steps steps = Level.instance.levelData.steps;
            gameObject = GameObject.Instantiate(steps.prefab, steps.parent);
            sprite = gameObject.GetComponentInChildren<SpriteRenderer>();
            material = sprite.sharedMaterial;
            Level.instance.StartCoroutine(CheckVisibilityCoro());
        }

        public void Tick(float delta)
        {
            step.time -= delta;
        }

        public void CheckVisibility()
        {
            var playerObject = PlayerObject.ourPlayerObject;
            var visible = GeomUtils.IsTargetVisible(playerObject, step, playerObject.data.visionDistance, new string[] { "Walls", "Doors" });
            _targetAlpha = visible ? 1f : 0f;
        }

        public void SetAlpha(float alpha)
        {
            _alpha = alpha;
            // At alpha 1 the prefab's own material is shown and at alpha 0 the level's empty
            // material; sprite.material gives this renderer its own material copy, so other steps
            // are not affected.
            sprite.material.Lerp(this.material, Level.instance.emptyMaterial, 1f - _alpha);
            if (step.time <= 0f && _alpha < 0.01f)
                Unlock();
        }

        public void Hide()
        {
            _targetAlpha = 0f;
            // A step already faded out gets no more fade steps, so it is returned to the pool here.
            SetAlpha(_alpha);
        }

        IEnumerator CheckVisibilityCoro()
        {
            while (true)
            {
                if (isLocked && Mathf.Abs(_targetAlpha - _alpha) > 0.01f)
                {
                    // Eases toward the target by a fraction of the gap each frame; for example,
                    // going from 0 toward 1 with damping 2 at 0.02 s per frame, alpha becomes
                    // 0.04.
                    _alpha = Mathf.Lerp(_alpha, _targetAlpha, alphaDamping * Time.deltaTime);
                    SetAlpha(_alpha);
                }
                yield return null; // wait a frame
            }
        }
    }
}
