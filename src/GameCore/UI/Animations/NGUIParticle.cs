/*
 * Keeps a particle system sorted with NGUI. Start gives the particle renderer its own copy of its
 * material and subscribes to the widget's render callback. That callback copies the widget's
 * render queue onto the copy, so the particles draw in order with the UI. Without a copied
 * material, the queue goes to the listed materialsInParticle instead.
 */
using UnityEngine;

namespace GameCore.UI.Animations
{
	public class NGUIParticle : MonoBehaviour
	{
		private UIWidget    widget;
		private Material    material;

		public Material[]   materialsInParticle = new Material[0];

		private void Start()
		{
			widget = gameObject.GetComponent<UIWidget>();

			if (widget != null) {
				// Assignment replaces any handlers already on the widget.
				widget.onChange = OnChangeCall;
				widget.onRender = OnRenderCall;
			}
		
			var particleSystemRenderer = GetComponent<ParticleSystemRenderer>();

			if (particleSystemRenderer != null && particleSystemRenderer.sharedMaterial != null) {
				// The copy lets renderQueue change without touching the shared material that other
				// renderers may use; OnDestroy releases it.
				material = new Material(particleSystemRenderer.sharedMaterial);
				particleSystemRenderer.material = material;
			}
		}

		private void OnDestroy()
		{
			if (material != null) {
				Destroy(material);
			}
		}

		private void OnChangeCall()
		{
		}

		private void OnRenderCall( Material mat )
		{
			if (mat != null && material != null) {
				material.renderQueue = mat.renderQueue;
			} else if (mat != null && materialsInParticle.Length > 0) {
				for (var i = 0; i < materialsInParticle.Length; i++) {
					materialsInParticle[i].renderQueue = mat.renderQueue;
				}
			}
		}
	}
}
