// Stand-in for NGUI: the input widgets (UIButton, UIEventTrigger, UIPopupList, UIProgressBar, UISlider, UIScrollView, UIDragObject). They act on the messages NGUI's camera sends (OnPress, OnClick, OnDrag, OnDragEnd).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] Sprite mNormalSprite2D;

	// The normal-state sprite, shown at once on the button's sprite.
	public Sprite normalSprite2D
	{
		get { return mNormalSprite2D; }
		set
		{
			mNormalSprite2D = value;
			UI2DSprite sprite = GetComponent<UI2DSprite>();
			if (sprite != null) sprite.sprite2D = value;
		}
	}

	public void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();

	public void OnPress(bool pressed)
	{
		if (enabled) EventDelegate.Execute(pressed ? onPress : onRelease);
	}

	public void OnDragEnd()
	{
		if (enabled) EventDelegate.Execute(onDragEnd);
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	// A tap opens the list and picks an item; here it picks the item after the current one.
	void OnClick()
	{
		if (enabled && items.Count > 0) value = items[(items.IndexOf(mSelectedItem) + 1) % items.Count];
	}

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp(value, 0f, 1f);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	// Redraws the bar; nothing is drawn here.
	public void ForceUpdate() { }
}

public class UISlider : UIProgressBar
{
	// A drag along the bar moves the value by the drag's share of the bar's length (its widget's width).
	void OnDrag(Vector2 delta)
	{
		UIWidget bar = GetComponent<UIWidget>();
		if (enabled && bar != null) value += delta.x / bar.width;
	}
}

public class UIScrollView : MonoBehaviour
{
	Vector3 mStart;

	void Awake() { mStart = transform.localPosition; }

	// Scrolls the content back to where it started.
	public void ResetPosition() { transform.localPosition = mStart; }
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public float momentumAmount = 35f;

	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null) target.localPosition += (Vector3)delta;
	}
}
