// Stand-in for NGUI's UIButtonActivate; not the real NGUI: a click turns the target on (or off) with its children.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick ()
	{
		if (target != null) target.SetActiveRecursively(state);
	}
}
