/*
 * Shows pooled footprint sprites for Step records and removes them once their time runs out.
 * CreateStep takes an object from StepPoolObject's pool, places it at ground height under the
 * step, and picks the red sprite for a wounded player. It then keeps the object in the list and
 * starts it at alpha 0. FixedUpdate ticks each entry and hides and drops those whose step time is
 * used up, while Clear unlocks them all at once.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Loaders;
using UnityEngine;
using GameCore.Data.Pools;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using GameCore.Data;

namespace GameCore.Prefabs
{
	public class Steps : MonoBehaviour
	{
		public GameObject prefab;
		public Sprite step_green;
		public Sprite step_red;
		public Transform parent;

        private List<StepPoolObject> steps = new List<StepPoolObject>();
        
		public void CreateStep(Step stepObj)
		{
            bool isAgony = stepObj.state == PlayerState.Wounded;

            StepPoolObject poolObj = StepPoolObject.FromPool();
            poolObj.gameObject.transform.position = GeomUtils.HeightRaycast(stepObj.position);
            poolObj.gameObject.transform.rotation = Quaternion.AngleAxis(stepObj.rotation, Vector3.up);
            poolObj.step = stepObj;
            poolObj.sprite.sprite = isAgony ? step_red : step_green;
            poolObj.sprite.flipX = stepObj.flip;
            steps.Add(poolObj);
            poolObj.Lock();
            poolObj.SetAlpha(0);
        }

        public void CheckVisibility()
        {
            steps.ForEach(step => step.CheckVisibility());
        }

        public void Clear()
        {
            steps.ForEach(step => step.Unlock());
            steps.Clear();
        }

        void FixedUpdate()
        {
            // Iterates over a ToList copy so that entries can be removed from steps inside the
            // loop.
            steps.ToList().ForEach(step =>
            {
                step.Tick(UnityEngine.Time.deltaTime);
                if (step.step.time > 0) return;
                steps.Remove(step);
                step.Hide();
            });
        }
	}
}
