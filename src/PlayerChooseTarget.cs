/*
 * Cancels target choice by creating a MessageChoosePlayer with -1 and hiding the panel.
 */
using UnityEngine;

public class PlayerChooseTarget : MonoBehaviour
{	
	public UILabel label;
	public UILabel labelDmg;
	
	void Cancel() {
		new MessageChoosePlayer(-1);
		gameObject.SetActiveRecursively(false);
	}
}
