/*
 * Pairs a renderer with the material that DropView fades it from.
 */
using UnityEngine;

namespace GameCore.UI.Map
{
	public class MaterialRenderer
	{
		public Renderer renderer;

		public Material material;
	}
}
