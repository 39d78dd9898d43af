/*
 * Holds a product's store key for each platform, its buy button and its price label.
 */
using UnityEngine;

public class ProductKey : MonoBehaviour {

	public string key;
	public string key_ios;
	public string key_android;
	
	public GUIButton button;
	
	public UILabel priceTag;
}
