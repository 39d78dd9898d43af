// Stand-in for the NGUI tweens (position, colour); not the real NGUI: linear only.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }
	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	float mTime;

	// Back to the start: the tween plays again from its first value.
	public void Reset ()
	{
		mTime = -delay;
		enabled = true;
		Sample(0f);
	}

	protected void Update ()
	{
		mTime += Time.deltaTime;
		if (mTime < 0f) return;
		float t = duration > 0f ? mTime / duration : 1f;
		if (style == Style.Once) { if (t >= 1f) enabled = false; Sample(Mathf.Clamp01(t)); }
		else { float p = t % 2f; Sample(p <= 1f ? p : 2f - p); }
	}

	protected abstract void Sample (float f);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample (float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void Sample (float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}
