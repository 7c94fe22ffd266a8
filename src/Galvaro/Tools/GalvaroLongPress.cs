/*
 * Shows an item description once a touch or the left mouse button has been held on this object for
 * 0.25 s without moving away. OnPress starts the countdown, and CheckPressAction records which
 * pointer is pressing and where. Update then follows that pointer every frame. It drops the
 * pointer on release, when it drifts beyond maxDivPressPosition, or when itemTag is empty. After
 * the countdown it passes itemTag and the pointer position to TooltipManager. fingerId is -1 when
 * nothing is tracked, -2 for the mouse, and otherwise a touch's fingerId.
 */
using UnityEngine;

namespace Galvaro.Tools
{
	public class GalvaroLongPress : MonoBehaviour
	{
		private const float longPressTimerValue = 0.25f;
		private const float maxDivPressPosition = 20f;
		
		private float timer;
		
		private bool isPressedStatus = false;
		
		private int fingerId = -1;
		private Vector3 pressFingerPosition = Vector3.zero;
		
		public string itemTag = string.Empty;
		
		/// <summary>
		/// The radius is 75% of the larger of the BoxCollider's x and y sizes, so a collider of 100
		/// by 60 gives 75. A BoxCollider must be on the object.
		/// </summary>
		private float pressDistance
		{
			get
			{
				Vector3 vecSize = GetComponent<BoxCollider>().size;
				return Mathf.Max (vecSize.x, GetComponent<BoxCollider>().size.y) * 0.75f;
			}
		}
		
		void OnPress(bool isPressed)
		{
			if (isPressed) 
			{
				isPressedStatus = true;
				timer = longPressTimerValue;
				CheckPressAction();
			} 
			else
				isPressedStatus = false;
		}
		
		void CheckPressAction()
		{
			if (string.IsNullOrEmpty(itemTag))
				return;
			
			GameCore.UI.UILogList.Log("Input.touchCount = " + Input.touchCount.ToString(), GameCore.UI.UILogList.Tag.None, true);
			// Without a touch the press is the mouse's, followed while its button is held.
			if (Input.touchCount <= 0)
			{
				fingerId = -2;
				pressFingerPosition = GalvaroComonTool.GetTouchPosition(Input.mousePosition);
				return;
			}
			
			// A touch counts when its UI-space point lies within pressDistance of this object's
			// position, summed up to the camera. When several touches qualify, the last one in the
			// loop is kept.
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (Vector3.Distance(GalvaroComonTool.GetTouchPosition(t.position),
					GalvaroComonTool.GetRelativeLocalPosition (transform, Camera.main.transform))	<=	pressDistance)
				{
					fingerId = t.fingerId;
					pressFingerPosition = GalvaroComonTool.GetTouchPosition(t.position);
					GameCore.UI.UILogList.Log ("Finger founded = " + fingerId.ToString(), GameCore.UI.UILogList.Tag.None, true);
				}
			}
		}
		
		void Update()
		{
			Vector3 touchPosition = Vector3.zero;
			if (fingerId == -2)
			{
				if (Input.GetMouseButton(0))
					touchPosition = GalvaroComonTool.GetTouchPosition(Input.mousePosition);
				else
					fingerId = -1;
			}
			else if (fingerId >= 0)
			{
				bool isFingerExist = false;
				if (Input.touchCount > 0)
					for (int i = 0; i < Input.touchCount; i++)
					{
						Touch t = Input.GetTouch(i);
						if (t.fingerId == fingerId)
						{
							isFingerExist = true;
							touchPosition =  GalvaroComonTool.GetTouchPosition(t.position);
							break;
						}
					}
				
				if (!isFingerExist)
					fingerId = -1;
			}
			
			if (fingerId != -1)
			{
				// Both points come from GetTouchPosition, so the 20 here is measured in UIRoot
				// units, not pixels.
				if (Vector3.Distance(touchPosition, pressFingerPosition) > maxDivPressPosition)
					fingerId = -1;
				
				if (string.IsNullOrEmpty(itemTag))
					fingerId = -1;
				
			}
			
			if (fingerId != -1)
			{
				// While the press flag is set and time remains, the timer only counts down. In
				// every other case the tooltip is shown again each frame at the current pointer
				// position.
				if (isPressedStatus && timer > 0f)
					timer -= Time.deltaTime;
				else
				{
					// Recording this object as the owner lets the branch below clear
					// objPressDescription only when this object was the one that set it.
					TooltipManager.instance.objPressDescription = gameObject;
					TooltipManager.instance.ShowItemDescription (itemTag, touchPosition);
				}
			}
			else if (TooltipManager.instance.objPressDescription == gameObject)
				TooltipManager.instance.objPressDescription = null;
		}
	}
}
