/*
 * NGUI tweener that interpolates an integer from "from" to "to" and writes each step into the
 * UILabel on the same object, with an optional plus sign for positive values.
 */
using System;
using UnityEngine;


[AddComponentMenu("NGUI/Tween/Tween Value")]
public class TweenValue : UITweener
{
	public int from;
	public int to;

    public bool isShowPlus;

	// Obsolete
	[Obsolete("Use 'value' instead")]
	public int alpha { get { return value; } set { this.value = value; } }
	private int currentValue;
	
	void Cache ()	{
	}
	
	/// <summary>
	/// Setting it updates the label when one exists; "+" is prefixed only when the value is
	/// positive and isShowPlus is on.
	/// </summary>
	public int value
	{
		get
		{
			return currentValue;
		}

		set
		{
			currentValue = value;

            UILabel l = gameObject.GetComponent<UILabel>();

            if (l != null)
            {
                if (currentValue > 0 && isShowPlus)
                {
                    l.text = "+" + currentValue;
                }
                else
                {
                    l.text = currentValue.ToString();
                }
            }
		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { 
        // The cast truncates toward zero: from 0 to 770 at factor 0.5 gives 385.
        value = (int)Mathf.Lerp(from, to, factor); 
    }

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenValue Begin (GameObject go, float duration, int value, float delay = 0.0f) {
		TweenValue comp = UITweener.Begin<TweenValue>(go, duration, delay);
		comp.from = comp.value;
		comp.to = value;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}
