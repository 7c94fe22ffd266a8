/*
 * Drives two kinds of popup through a single instance set in Awake. SetSpeachText fills a speech
 * bubble, sizes it to the text, places it beside a target and keeps it within horizontal borders,
 * then closes it after a timed coroutine or a mouse press. ShowItemDescription fills an item card
 * from CharactersStorage near a finger position clamped to the screen, and LateUpdate shows the
 * card only while objPressDescription is active.
 */
using System;
using System.Collections;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using Galvaro.Tools;
using UnityEngine;

public class TooltipManager : MonoBehaviour
{
	public enum ItemDescriptionDirection
	{
		LeftRight,
		Top
	}

	public const float standatTime = 2.0f;

	BubbleDir mDir;
	bool with_BBcode = false;

	public UI2DSprite bubble_sprite;
	public UILabel bubble_text;
	public UI2DSprite bubble_tail;

	public Transform anchor;

	const int _fps_before_close = 1;
	private int fps_before_close = 0;
	private Coroutine speach_routine = null;

	private UIWidget target_widget;
	private GameObject target_object;

	public static TooltipManager instance;

	public UIWidget itemDescriptionWidget;
	public UIWidget wgtLinear;
	public UILabel labelItemName;
	public UILabel labelItemDescription;
	[NonSerialized] public GameObject objPressDescription;

    public ItemDescriptionDirection itemDescriptionWay = ItemDescriptionDirection.Top;

    private string currentItemTag = string.Empty;

    public static bool isActive { get { return instance.anchor.gameObject.activeSelf; } }

	void Awake()
	{
		instance = this;
	}

	void LateUpdate()
	{
		UpdateitemDescription();

		// While the button is held, each frame schedules a close 0.1 s later; CloseBubble's
		// CancelInvoke drops any calls still pending.
		if(Input.GetMouseButton(0))
		{
			instance.Invoke("CloseBubble", 0.1f);
		}
	}

	public void SetSpeachText(UnityEngine.Object target, string text, float time, BubbleDir dir)
	{
		if(instance == null) return;

		instance.SetSpeachText(target, text, time, dir, Vector3.zero);
	}

	public void SetSpeachText(UnityEngine.Object target, string text, float time, BubbleDir dir, Vector3 offset)
	{
		if(target == null) return;

		if(target is GameObject)
		{
			target_object = target as GameObject;
			target_widget = null;
		}
		else if(target is UIWidget)
		{
			target_widget = target as UIWidget;
			target_object = target_widget.gameObject;
		}
		else
		{
			Debug.Log("********* Bubble нацелен на непонятный объект *********");
			return;
		}

		// A [bb] marker anywhere in the text is removed and only recorded in with_BBcode; [br]
		// markers become line breaks further down.
		with_BBcode = false;
		if(text.Contains("[bb]"))
		{
			text = text.Replace("[bb]", String.Empty);
			with_BBcode = true;
		}

		mDir = dir;

		CloseBubble();

		bubble_sprite.height = 0;
		bubble_sprite.width = 0;

		bubble_sprite.transform.localScale = Vector3.one;
		bubble_sprite.transform.localPosition = Vector3.zero;

		text = text.Replace("[br]", "\n");

		bubble_text.overflowMethod = UILabel.Overflow.ResizeFreely;
		bubble_text.text = text;
		// The bubble is 60 units larger than the text each way, so a 200 by 40 label gives a 260
		// by 100 bubble.
		bubble_sprite.height = bubble_text.height + 60;
		bubble_sprite.width = bubble_text.width + 60;

		// Stopping the previous timer keeps an older bubble's countdown from closing this one
		// early.
		if(speach_routine != null)
			StopCoroutine(speach_routine);

		// Order matters: the bubble is first placed relative to the target, then shifted by
		// offset, then kept within the horizontal borders, all before it is shown and its timer
		// starts.
		SetBubblePosition();
		anchor.localPosition += offset;
		FixBubbleHorizontalPosition();
		instance.anchor.gameObject.SetActiveSafe(true);
		speach_routine = StartCoroutine(ProcessSpeachText(time));

		bubble_sprite.rightAnchor.absolute = bubble_sprite.topAnchor.absolute = 20;
		bubble_sprite.leftAnchor.absolute = bubble_sprite.bottomAnchor.absolute = -20;
		bubble_sprite.UpdateAnchors();
	}

	public void CloseBubble()
	{
		instance.anchor.gameObject.SetActiveSafe(false);
		CancelInvoke();
	}

	public bool IsSpeachText()
	{
		return anchor.gameObject.activeSelf;
	}

	public enum BubbleDir
	{
		UpRight,
		UpLeft,
		DownRight,
		DownLeft,
		Up,
		Down,
		Right,
		Left,
		Up_HorizontalAuto,
		Down_HorizontalAuto
	}

	void SetBubblePosition()
	{
		int objectH = 60;
		int bubbleInterval = 20;
		int widgetH = target_widget != null ? target_widget.height : 0;

		// These are integer halves: with a 260 by 100 bubble on an 80-high widget, w = 130 - 60 =
		// 70 and h = 50 + 40 + 20 = 110, so for UpRight the anchor lands at (70, 110) in the
		// target's local space.
		float w = bubble_sprite.width / 2 - objectH;
		float h = bubble_sprite.height / 2 + widgetH / 2 + bubbleInterval;

		// Up, Down, Right and Left have no case and leave the anchor where it was; the tail goes
		// to the edge facing the target and is flipped to match.
		switch(mDir)
		{
			case BubbleDir.UpRight:
				anchor.position = target_object.transform.TransformPoint(new Vector3(w, h));
				bubble_tail.flip = UIBasicSprite.Flip.Nothing;
				bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
					new Vector3(-w + 8, -(bubble_sprite.height / 2) + 3);
				break;
			case BubbleDir.UpLeft:
				anchor.position = target_object.transform.TransformPoint(new Vector3(-w, h));
				bubble_tail.flip = UIBasicSprite.Flip.Horizontally;
				bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
					new Vector3(w - 11, -(bubble_sprite.height / 2) + 3);
				break;
			case BubbleDir.DownRight:
				anchor.position = target_object.transform.TransformPoint(new Vector3(w, -h));
				bubble_tail.flip = UIBasicSprite.Flip.Vertically;
				bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
					new Vector3(-w + 8, bubble_sprite.height / 2 + 1);
				break;
			case BubbleDir.DownLeft:
				anchor.position = target_object.transform.TransformPoint(new Vector3(-w, -h));
				bubble_tail.flip = UIBasicSprite.Flip.Both;
				bubble_tail.transform.localPosition = bubble_sprite.transform.localPosition +
					new Vector3(w - 11, bubble_sprite.height / 2 + 1);
				break;
			case BubbleDir.Up_HorizontalAuto:
				// A target at or left of world x = 0 gets the right-leaning variant and any other
				// target the left one; the recursive call then handles that concrete direction.
				if(target_object.transform.position.x <= 0)
				{
					mDir = BubbleDir.UpRight;
				}
				else
				{
					mDir = BubbleDir.UpLeft;
				}
				SetBubblePosition();
				break;
			case BubbleDir.Down_HorizontalAuto:
				if(target_object.transform.position.x <= 0)
				{
					mDir = BubbleDir.DownRight;
				}
				else
				{
					mDir = BubbleDir.DownLeft;
				}
				SetBubblePosition();
				break;
		}
	}

	void FixBubbleHorizontalPosition()
	{
		// The borders are world x coordinates. The left edge is checked first, so a bubble wider
		// than the range ends up pinned to the right border.
		float horizontalBorderMin = -0.55f, horizontalBorderMax = 0.55f;

		Vector3 relativePosition = anchor.TransformPoint
		(
			new Vector3(bubble_sprite.transform.localPosition.x - bubble_sprite.width / 2,
			base.transform.localPosition.y, 0.0f)
		);

		if(relativePosition.x < horizontalBorderMin)
		{
			Vector3 correctPosition = base.transform.InverseTransformPoint(horizontalBorderMin,
															base.transform.position.y, base.transform.position.z);
			bubble_sprite.transform.localPosition =
				new Vector3(correctPosition.x + bubble_sprite.width / 2, correctPosition.y, correctPosition.z);
		}

		relativePosition = anchor.TransformPoint(new Vector3(bubble_sprite.transform.localPosition.x +
													bubble_sprite.width / 2, base.transform.localPosition.y, 0.0f));

		if(relativePosition.x > horizontalBorderMax)
		{
			Vector3 correctPosition = base.transform.InverseTransformPoint(horizontalBorderMax, base.transform.position.y,
																			base.transform.position.z);
			bubble_sprite.transform.localPosition =
				new Vector3(correctPosition.x - bubble_sprite.width / 2, correctPosition.y, correctPosition.z);
		}
	}

	IEnumerator ProcessSpeachText(float duration)
	{
		yield return new WaitForSeconds(duration);
		CloseBubble();
	}

    public Transform itemDescriptionAnchor { get { return itemDescriptionWidget.transform.parent; } }

    public void ShowItemDescription(string itemTag, Vector3 positionOfFinger)
    {
        // Text and label layout are rebuilt only when the tag changes; repeated calls for the same
        // item just move the card.
        if (string.Compare(itemTag, currentItemTag) != 0)
        {
            currentItemTag = itemTag;

            labelItemName.text = CharactersStorage.Items[itemTag].title;

            labelItemDescription.pivot = UIWidget.Pivot.Top;
            labelItemDescription.overflowMethod = UILabel.Overflow.ResizeHeight;
            labelItemDescription.text = CharactersStorage.Items[itemTag].description;

            labelItemDescription.transform.localPosition = Vector3.down * 35.0f;
            labelItemDescription.UpdateNGUIText();

            // Short descriptions get a fixed 100-high centered box at y -85 instead of growing
            // down from y -35.
            if (labelItemDescription.height < 100)
            {
                labelItemDescription.overflowMethod = UILabel.Overflow.ShrinkContent;
                labelItemDescription.pivot = UIWidget.Pivot.Center;
                labelItemDescription.height = 100;
                labelItemDescription.transform.localPosition = Vector3.down * 85.0f;
            }
        }

        float offsetY = 0.5f * wgtLinear.height;

        if (itemDescriptionWay == ItemDescriptionDirection.Top)
        {
			offsetY += 210.0f;
        }

		// Keeps the card within 0.499 of screen height. With height 1000, wgtLinear 100 high and
		// Top mode, offsetY = 50 + 210 = 260; a finger at y 400 would pass 499, so offsetY becomes
		// 99. A finger at y -400 gives -499 + 520 + 400 = 421, placing the card at 21.
		if (positionOfFinger.y + offsetY > 0.499f * GalvaroComonTool.screenHeight)
        {
			offsetY = 0.499f * GalvaroComonTool.screenHeight - positionOfFinger.y;
        }
		else if (positionOfFinger.y - offsetY < -0.499f * GalvaroComonTool.screenHeight)
        {
			offsetY = -0.499f * GalvaroComonTool.screenHeight + offsetY * 2.0f - positionOfFinger.y;
        }

        // In Top mode the card is anchored by its bottom so it rises from the point; otherwise it
        // hangs down and opens toward the screen centre, leftward when the finger is on the right
        // half.
        if (itemDescriptionWay == ItemDescriptionDirection.Top)
        {
            itemDescriptionWidget.pivot = UIWidget.Pivot.Bottom;
        }
        else
        {
            if (positionOfFinger.x > 0.0f)
                itemDescriptionWidget.pivot = UIWidget.Pivot.TopRight;
            else itemDescriptionWidget.pivot = UIWidget.Pivot.TopLeft;
        }

        itemDescriptionWidget.transform.localPosition = positionOfFinger + Vector3.up * offsetY;
    }

	private void UpdateitemDescription()
	{
		itemDescriptionWidget.gameObject.SetActiveSafe(objPressDescription != null && objPressDescription.activeInHierarchy);
	}
}
