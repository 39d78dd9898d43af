/*
 * Reveals one of four outcome tiles. Enabling resets every tile to the button sprite and hides the
 * shine, and Show marks the named tile and puts the shine just above it.
 */
using UnityEngine;

public class DungeonRandomScreen : MonoBehaviour {
	public UISprite trap;
	public UISprite monster;
	public UISprite empty;
	public UISprite treasure;
	public Transform shine;
	
	void OnEnable() {
		trap.spriteName = "button";
		monster.spriteName = "button";
		empty.spriteName = "button";
		treasure.spriteName = "button";
		
		shine.gameObject.SetActiveRecursively(false);
	}
	
	void Show(string what) {
		shine.gameObject.SetActiveRecursively(true);

		if (what == "trap") {
			trap.spriteName = "interface-text";
			shine.position = trap.transform.position + Vector3.up * 0.1f;
		} else if (what == "monster") {
			monster.spriteName = "interface-text";
			shine.position = monster.transform.position + Vector3.up * 0.1f;
		} else if (what == "empty") {
			empty.spriteName = "interface-text";
			shine.position = empty.transform.position + Vector3.up * 0.1f;
		} else {
			treasure.spriteName = "interface-text";
			shine.position = treasure.transform.position + Vector3.up * 0.1f;
		}
	}
}
