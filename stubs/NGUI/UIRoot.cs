// Stand-in for NGUI: UIRoot (the UI's root and its height in virtual pixels) and UICamera (the touch state).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int activeHeight = 720;

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}

public class UICamera : MonoBehaviour
{
	// -1 is the left mouse button or the first finger; -2 and -3 are the right and middle buttons.
	public static int currentTouchID = -1;

	// Widgets have no drawn area here, so a screen point never hits the UI; taps come as messages.
	public static bool Raycast(Vector3 inPos) { return false; }
}
