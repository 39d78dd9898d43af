/*
 * Runs the credits scene. It fades in from black, lines up one idle-animated monster per distinct
 * sprite in level order, and scrolls the row left over 150 seconds while Update cycles the
 * background colour. FadeOut, started from Start, fades to black after 155 seconds and loads level
 * 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CreditsMonsters : MonoBehaviour {
	public GameObject monsterPrefab;
	public GameObject monsterListObj;
	public List<Color> colors;
	public UISprite colorBackground;
	
	private int index = 0;
	private float timer;
	
	// Use this for initialization
	void Start () {
		audio.volume = PlayerPrefs.GetFloat("musicVolume", 1);
		// Starting at -12 holds the first colour for 12 seconds, because Lerp clamps negative
		// factors to 0.
		timer = -12f;
			
		Texture2D tex = new Texture2D(1, 1);
		tex.SetPixel(0, 0, Color.black);
		tex.Apply();
		iTween.CameraFadeAdd(tex, -1);
		
		iTween.CameraFadeFrom(1, 2);
		
		int pos = 0;
		List<Character> characters = GameLibrary.Instance.monstersTypes;
		// Sorts the library's list in place by ascending level, so for a shared sprite name the
		// lowest-level monster is the one kept.
		characters.Sort((Character c1, Character c2) => { return c1.level - c2.level; });
		List<string> usedSprite = new List<string>();
		foreach (Character c in characters) {
			if (usedSprite.Contains(c.spriteName)) continue;
			usedSprite.Add(c.spriteName);
			
			GameObject newMonster = (GameObject)GameObject.Instantiate(monsterPrefab, monsterPrefab.transform.position + (Vector3.right * pos * 1.2f), monsterPrefab.transform.rotation);
			if (c.spriteName == "enemy_mom") {
				newMonster.transform.Translate(Vector3.right * 4);
			}
			newMonster.transform.parent = monsterListObj.transform;
			newMonster.transform.localScale = Vector3.one * 3;
			newMonster = newMonster.transform.FindChild("sprite").gameObject;
			newMonster.GetComponent<UISprite>().atlas = c.transform.FindChild("sprite").GetComponent<UISprite>().atlas;
			newMonster.GetComponent<UISprite>().spriteName = c.spriteName + "-idle-1";
			newMonster.GetComponent<UISprite>().MakePixelPerfect();
			newMonster.GetComponent<UISpriteAnimation>().namePrefix = c.spriteName + "-idle";
			++pos;
		}
		
		// Moves the row by its full length plus 5 units; with 20 monsters that is 29 units left.
		iTween.MoveBy(monsterListObj, iTween.Hash("x", -pos * 1.2f - 5f, "time", 150, "easetype", iTween.EaseType.linear));
		
		StartCoroutine(FadeOut());
	}
	
	void Update () {
		timer += Time.deltaTime;
		
		// A factor of timer * 5 finishes each blend in 0.2 seconds. The colour then holds until
		// timer passes 12, when the index advances and the next blend starts from the colour just
		// reached.
		colorBackground.color = Color.Lerp(colors[index], colors[(index + 1) % colors.Count], timer * 5);
		
		if (timer > 12) {
			timer = 0;
			index = (index + 1) % colors.Count;
		}
	}
	
	IEnumerator FadeOut() {
		yield return new WaitForSeconds(155f);
		Texture2D newTex = new Texture2D(1, 1);
		newTex.SetPixel(0, 0, Color.black);
		newTex.Apply();
		iTween.CameraFadeAdd(newTex, -1);
		iTween.CameraFadeTo(1, 5);
		yield return new WaitForSeconds(5f);
		Application.LoadLevel(0);
	}
}
