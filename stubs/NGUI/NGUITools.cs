// Stand-in for NGUI: NGUITools, NGUIDebug and Localization helpers.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		return Attach(parent, go);
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		return Attach(parent, go);
	}

	static GameObject Attach(GameObject parent, GameObject go)
	{
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	// The first camera that draws the layer: the main camera, then any other.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		foreach (Camera c in Object.FindObjectsOfType<Camera>())
			if ((c.cullingMask & mask) != 0) return c;
		return null;
	}

	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

public static class NGUIDebug
{
	static readonly List<string> mLines = new List<string>();

	public static void Log(params object[] objs)
	{
		string text = string.Join(", ", objs);
		mLines.Add(text);
		Debug.Log(text);
	}

	public static void Clear() { mLines.Clear(); }
}

public static class Localization
{
	// No language file ships with the game, so a key stands for itself, as NGUI answers a missing key.
	public static string Get(string key) { return key; }
}
