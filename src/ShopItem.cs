using UnityEngine;

public class ShopItem : MonoBehaviour {
	
	public UISprite sprite;
	public UISprite background;
	
	public GameObject hourglassPanel;
	
	public UIButtonColor btnColor;
}
