// Stand-in for the NGUI widget kit (widgets, sprites, labels, fonts); not the real NGUI: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	Material mMat;

	public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; MarkAsChanged(); } }
	public Material material
	{
		get
		{
			if (mMat == null) mMat = new Material();
			return mMat;
		}
		set { mMat = value; }
	}

	// Nothing is drawn, so nothing to redraw.
	public virtual void MarkAsChanged () { }

	// Rounds the scale to whole pixels.
	public virtual void MakePixelPerfect ()
	{
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.RoundToInt(s.x), Mathf.RoundToInt(s.y), 1);
		MarkAsChanged();
	}
}

// A sprite sheet: sprite names with their pixel sizes.
public class UIAtlas
{
	public static Vector2 defaultSize = new Vector2(32, 32);
	public Dictionary<string, Vector2> sprites = new Dictionary<string, Vector2>();

	public Vector2 GetSize (string spriteName)
	{
		Vector2 s;
		return spriteName != null && sprites.TryGetValue(spriteName, out s) ? s : defaultSize;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	string mName;
	public string spriteName { get { return mName; } set { mName = value; MarkAsChanged(); } }

	// Scale = the sprite's pixel size (from the atlas; UIAtlas.defaultSize without one).
	public override void MakePixelPerfect ()
	{
		Vector2 s = atlas != null ? atlas.GetSize(mName) : UIAtlas.defaultSize;
		transform.localScale = new Vector3(s.x, s.y, 1);
		MarkAsChanged();
	}
}

public class UISlicedSprite : UISprite { }

public class UITiledSprite : UISprite { }

public class UIFont
{
	public int size = 16;

	// Size in font units: width = longest line * 0.5, height = line count.
	public Vector2 CalculatePrintedSize (string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = Regex.Replace(text, @"\[[0-9a-fA-F]{6}\]|\[-\]", "");
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string l in lines) longest = Math.Max(longest, l.Length);
		return new Vector2(longest * 0.5f, lines.Length);
	}
}

public class UILabel : UIWidget
{
	public UIFont font = new UIFont();
	public int lineWidth;
	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
}
