// Stand-in for an on-screen joystick widget in NGUI's style (not part of stock NGUI): it reports the stick position the host holds.
using UnityEngine;

public class UIJoyStick : MonoBehaviour
{
	// Where the host holds the stick, each axis in -1..1; zero is released.
	public static Vector2 heldPosition;

	// The stick's offset, at most 1 long; zero while the joystick is hidden or off.
	public Vector2 GetTouchPosition
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy) return new Vector2(0f, 0f);
			float m = heldPosition.magnitude;
			return m > 1f ? new Vector2(heldPosition.x / m, heldPosition.y / m) : heldPosition;
		}
	}

	// Lets the stick go.
	public void Reset() { heldPosition = new Vector2(0f, 0f); }
}
