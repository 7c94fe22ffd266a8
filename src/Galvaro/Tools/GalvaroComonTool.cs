/*
 * Converts screen coordinates into the units of the first NGUI UIRoot and sums local positions up
 * a transform hierarchy. screenHeight is that root's active height, and screenWidth scales it by
 * the screen's aspect ratio. GetTouchPosition maps a screen point to coordinates centred on the
 * middle of the screen in those units.
 */
using UnityEngine;

namespace Galvaro.Tools
{
	public class GalvaroComonTool : MonoBehaviour
	{
		public static float screenHeight 
		{
			get 
			{
				return UIRoot.list[0].activeHeight;
			}
		}
		
		public static float screenWidth 
		{
			get 
			{
				return screenHeight * ((float)Screen.width / (float)Screen.height);
			}
		}
		
		public static float screenProportion 
		{
			get 
			{
				return screenWidth / screenHeight;
			}
		}
		
		public static Vector3 GetTouchPosition(Vector2 localPos)
		{
			return GetTouchPosition(Vector3.right * localPos.x + Vector3.up * localPos.y);
		}
		
		public static Vector3 GetTouchPosition(Vector3 localPos)
		{
			// Example: a root 800 units tall on a 16:9 screen is about 1422 wide, so a point at
			// viewport (0.75, 0.5) maps to about (355.6, 0).
			return Vector3.right * (Camera.main.ScreenToViewportPoint(localPos).x - 0.5f) * screenWidth
				+ Vector3.up * (Camera.main.ScreenToViewportPoint(localPos).y - 0.5f) * screenHeight; 
		}
		
		public static Vector3 GetRelativeLocalPosition(Transform item, Transform relativeAnchor)
		{
			Vector3 val = item.localPosition;
			// Adds each ancestor's localPosition until relativeAnchor is reached, and the anchor's
			// own localPosition is included. If the anchor is not an ancestor, the walk stops at
			// the root and returns the sum so far. Parent scale and rotation are not applied.
			while(item != null && item != relativeAnchor)
			{
				if(item.parent == null)
				{
					return val;
				}
				item = item.parent;
				val += item.localPosition;
			}
				return val;
		}
	}
}
