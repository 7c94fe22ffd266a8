/*
 * Places and rotates a minimap arrow around its parent at an angle given in degrees. The arrow
 * sits on an ellipse that is widened horizontally by the screen aspect ratio.
 */
using Galvaro.Tools;
using UnityEngine;

public class ArrowAngleDistancer : MonoBehaviour
{
	private static float screenProportion;

	public float arrowVerticalDistance;

	public UI2DSprite sprArrowSmall;

	public UI2DSprite sprArrowBig;

	public void SetAngle(float angle)
	{
		// The aspect ratio is computed on the first call by any arrow, capped at 1.5, and then
		// shared by all arrows.
		if (ArrowAngleDistancer.screenProportion == 0f)
		{
			ArrowAngleDistancer.screenProportion = GalvaroComonTool.screenWidth / GalvaroComonTool.screenHeight;
			if (ArrowAngleDistancer.screenProportion > 1.5f)
			{
				ArrowAngleDistancer.screenProportion = 1.5f;
			}
		}
		// For example, distance 100 at 0 degrees on a 16:9 screen gives x = 150, because 1.78 is
		// capped to 1.5. At 90 degrees it gives y = 100.
		base.transform.localPosition = Vector3.right * Mathf.Cos(this.AngleToRad(angle)) * this.arrowVerticalDistance * ArrowAngleDistancer.screenProportion + Vector3.up * Mathf.Sin(this.AngleToRad(angle)) * this.arrowVerticalDistance;
		base.transform.localEulerAngles = Vector3.forward * angle;
	}

	private float AngleToRad(float angle)
	{
		return angle / 180f * Mathf.PI;
	}
}
