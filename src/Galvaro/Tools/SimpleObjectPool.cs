/*
 * Reuses inactive copies of prefab placed under anchor. GetObject returns the first inactive
 * instance in the list, or creates a new child when none is free, then resets its transform and
 * activates it. An object returns to the pool by being deactivated. Disabling the pool deactivates
 * every instance it created.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Galvaro.Tools
{
	public class SimpleObjectPool : MonoBehaviour
	{	
		//anchor of created objects
		public GameObject anchor;
		
		//prefab of opool elements
		public GameObject prefab;
		
		List<GameObject> listOfObjects = new List<GameObject>();
		
		void Awake()
		{
			// Copies are activated in PrepareObject, so deactivating the prefab here does not keep
			// them hidden.
			ReactiveUI.SetActiveSafe(prefab, false);
		}

		public GameObject GetObject()
		{
			foreach (GameObject item in listOfObjects)
			{
				// An object is free when it is inactive itself (activeSelf), whatever state its
				// parents are in.
				if (!item.activeSelf)
					return PrepareObject(item);
			}
			
			GameObject newObj = NGUITools.AddChild(anchor, prefab);
			listOfObjects.Add(newObj);
			return PrepareObject(newObj);
		}

		GameObject PrepareObject(GameObject obj)
		{
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localEulerAngles= Vector3.zero;
			
			ReactiveUI.SetActiveSafe(obj, true);
			return obj;
		}
		
		void OnDisable()
		{
			foreach (GameObject item in listOfObjects)
				ReactiveUI.SetActiveSafe(item, false);
		}		
	}
}
