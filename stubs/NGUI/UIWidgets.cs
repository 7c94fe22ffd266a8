// Stand-in for NGUI: the widgets (UIRect, UIWidget, UILabel, UIBasicSprite, UI2DSprite, UIPanel, UIDrawCall). They hold their state; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	// Anchors name no target here, so there is nothing to follow.
	public void UpdateAnchors() { }
}

public class UIDrawCall : MonoBehaviour
{
	public delegate void OnRenderCallback(Material mat);
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public delegate void OnDimensionsChanged();

	public OnDimensionsChanged onChange;
	public UIDrawCall.OnRenderCallback onRender;

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { if (mWidth != value) { mWidth = value; if (onChange != null) onChange(); } }
	}

	public int height
	{
		get { return mHeight; }
		set { if (mHeight != value) { mHeight = value; if (onChange != null) onChange(); } }
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; UpdateNGUIText(); }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; UpdateNGUIText(); }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; UpdateNGUIText(); }
	}

	// Resizes a label that fits its text, taking each glyph as half the font size wide.
	public void UpdateNGUIText()
	{
		int glyph = Mathf.Max(1, mFontSize / 2);
		string[] lines = mText.Split('\n');
		// ShrinkContent and ClampContent leave the size as it is here, while NGUI shrinks the
		// printed font to fit for ShrinkContent.
		if (mOverflow == Overflow.ResizeFreely)
		{
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			width = longest * glyph;
			height = lines.Length * mFontSize;
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			// NGUI wraps by measured glyphs, this by character count: at font size 16 a 100-wide
			// label fits 12 characters a line, so a 30-character line makes height 48.
			int perLine = Mathf.Max(1, width / glyph), count = 0;
			foreach (string line in lines) count += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
			height = count * mFontSize;
		}
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
	}
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
	public Shader shader;
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp(value, 0f, 1f); }
	}
}
