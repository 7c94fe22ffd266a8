/*
 * Fades a dropped item's 3D look out near the end of its lifetime. Awake collects child renderers,
 * each with its source material, along with the child particle systems. Init restarts the clock
 * and restores full opacity. Update maps elapsed time to an alpha, and ModifyAlphaObject3D applies
 * it by lerping each renderer's material toward emptyMaterial and setting each particle system's
 * start alpha.
 */
using System.Linq;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class DropView : MonoBehaviour
	{
		public SpriteRenderer glow;

		public Transform item;

		public Material emptyMaterial;

		private MaterialRenderer[] _meshRenderers;

		private ParticleSystem[] _particles;

		private bool inited;

		private float timer;

		/// <summary>
		/// Lifetime in seconds; the fade covers its last alphaFadeTime seconds.
		/// </summary>
		private float dropsMaxTimer = 1f;

		private float alphaFadeTime = 2f;

		/// <summary>
		/// Set when Unity destroys this view, for code that holds a reference to it.
		/// </summary>
		public bool destroyed;

		private void Awake()
		{
			// Shared materials are captured so the fade can lerp from the untouched look toward
			// emptyMaterial. A renderer captured before keeps that material: the fade gave it a copy.
			this._meshRenderers = (
				from val in base.GetComponentsInChildren<Renderer>()
				select new MaterialRenderer
				{
					renderer = val,
					material = (this._meshRenderers ?? new MaterialRenderer[0]).FirstOrDefault(m => m.renderer == val)?.material ?? val.sharedMaterial
				}).ToArray<MaterialRenderer>();
			this._particles = base.GetComponentsInChildren<ParticleSystem>();
		}

		/// <summary>
		/// Calls Awake again so renderers added since then are picked up, then restores full alpha
		/// on all of them.
		/// </summary>
		public void Init(float timer)
		{
			this.timer = 0f;
			this.dropsMaxTimer = timer;
			this.Awake();
			base.enabled = true;
			this.ModifyAlphaObject3D(1f);
		}

		private void OnDestroy()
		{
			this.destroyed = true;
		}

		private void Update()
		{
			this.timer += Time.deltaTime;
			// With dropsMaxTimer 5 and fade 2, fraction = (timer - 3) / 2: 0 at 3 s, 0.5 at 4 s, 1
			// at 5 s. Outside 0..1 nothing is applied, so the last sampled alpha stays. A lifetime
			// shorter than 2 starts the fade part-way: 1 s gives 0.5 on the first frame.
			float fraction = (this.timer - (this.dropsMaxTimer - this.alphaFadeTime)) / this.alphaFadeTime;
			if (fraction >= 0f && fraction <= 1f)
			{
				this.ModifyAlphaObject3D(1f - fraction);
			}
		}

		private void ModifyAlphaObject3D(float alpha)
		{
			if (this._meshRenderers != null)
			{
				MaterialRenderer[] meshRenderers = this._meshRenderers;
				for (int i = 0; i < meshRenderers.Length; i++)
				{
					MaterialRenderer materialRenderer = meshRenderers[i];
					// Reading renderer.material gives this renderer its own material instance, so
					// the lerp leaves other objects that share the source material untouched.
					materialRenderer.renderer.material.Lerp(materialRenderer.material, this.emptyMaterial, 1f - alpha);
				}
				ParticleSystem[] particles = this._particles;
				for (int j = 0; j < particles.Length; j++)
				{
					ParticleSystem particleSystem = particles[j];
					// Color.black is (0,0,0,1), so adding it scaled by the gap moves only alpha to
					// the target and leaves RGB alone.
					particleSystem.startColor += Color.black * (alpha - particleSystem.startColor.a);
				}
			}
		}
	}
}
