// Stand-in for the NGUI input controls, panels and sprite animation; not the real NGUI: input comes from the host.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	static UIInput current;
	public GameObject eventReceiver;
	public string functionName = "OnInput";
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	// One input is selected at a time: selecting one deselects the other.
	public bool selected
	{
		get { return current == this; }
		set { if (value) current = this; else if (current == this) current = null; }
	}

	void Update ()
	{
		if (selected && Input.GetKeyDown(KeyCode.Return))
			(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			ForceUpdate();
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Nothing is drawn, so there is no bar to redraw.
	public void ForceUpdate () { }
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

// Cycles the sprite through the atlas sprites whose names start with namePrefix.
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 10;
	public string namePrefix = "";
	float mDelta;
	int mIndex;

	void Update ()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null || sprite.atlas == null || framesPerSecond <= 0) return;
		List<string> frames = new List<string>();
		foreach (string n in sprite.atlas.sprites.Keys) if (n.StartsWith(namePrefix)) frames.Add(n);
		if (frames.Count == 0) return;
		frames.Sort();
		mDelta += Time.deltaTime;
		if (mDelta < 1f / framesPerSecond) return;
		mDelta = 0f;
		mIndex = (mIndex + 1) % frames.Count;
		sprite.spriteName = frames[mIndex];
	}
}

// Tints the target widget while the button is pressed.
public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	Color mDefault;
	bool mStarted;

	void OnPress (bool isPressed)
	{
		UIWidget w = (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>();
		if (w == null) return;
		if (!mStarted) { mDefault = w.color; mStarted = true; }
		w.color = isPressed ? pressed : mDefault;
	}
}
