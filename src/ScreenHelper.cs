/*
 * Keeps a scene-wide lookup of UI panels under this object by name, inactive ones included, and a
 * list of those carrying a Window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScreenHelper : MonoBehaviour {

	private static ScreenHelper instance;
	
	public static ScreenHelper Instance{
		get{
			return instance;
		}
	}
	
	Dictionary<String, GameObject> screens;
	
	List<Window> windows = new List<Window>();
	
	void Awake(){
		instance = this;
		
		screens = new Dictionary<String, GameObject>();
		
		foreach(UIPanel panel in GetComponentsInChildren<UIPanel>(true)){
			// When panels share a name, only the first one found is kept.
			if(!screens.ContainsKey(panel.name)){
				screens.Add(panel.name, panel.gameObject);
			}
			
			Window window = panel.GetComponent<Window>();
			if(window != null){
				windows.Add(window);
			}
		}
	}
	
	public GameObject GetScreen(String screenName){
		// An unknown name throws KeyNotFoundException.
		return screens[screenName];
	}
	
	public bool isAnyWindowOpened(){
		return windows.Exists(obj => obj.gameObject.active);
	}
}
