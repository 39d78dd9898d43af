/*
 * Runs the enchanter shop. It lists items to buy from either the general catalogue or a supplied
 * specialItems list, and the tab picks between usables (tab 0) and equipment (tab 1). OnEnable
 * picks the starting tab and layout, and UpdateScreen restarts a coroutine that clears the old
 * rows and builds one row per matching item across frames. A purchase stores a row index in
 * purchaseItemIndex and asks for confirmation. ConfirmPurchaseItem then reads currentItems and
 * currentItemsBtns at that index, so both lists must stay in step with the built rows. Orientation
 * is rechecked each FixedUpdate, which shows or hides the stash panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnchanterScreen : MonoBehaviour
{
	public UISpriteAnimation enchanterer;
	public GameObject strangeGuy;
	public UISprite background;
	int tab=0;
	public GameObject subwindow;
	public UIPanel listPanel;
	public GameObject nest;
	public UISlider slider;
	
	public Vector3 initialPosition = new Vector3(0,0,0);
	public Vector3 offset = new Vector3(0,0,0);	
	public GameObject listPrefab;
	public GameObject stashButton;
	
	
	public UISprite tabBtn0;
	public UISprite tabBtn1;

	List<Item> currentItems;		
	List<GameObject> currentItemsBtns;	
		
	int purchaseItemIndex;
	
	bool landscapeMode;
	bool hasShopped;
	
	[HideInInspector]public List<Item> specialItems;
	
	// Use this for initialization
	void OnEnable ()
	{
		
		// A special item list hides the enchanter sprite and dims the background; the general
		// catalogue hides strangeGuy instead.
		if (specialItems.Count>0) {
			enchanterer.GetComponent<UISprite>().enabled=false;
			background.color = new Color(0.5f,0.5f,0.5f);
		} else {
			enchanterer.GetComponent<UISprite>().enabled=true;
			strangeGuy.SetActiveRecursively(false);
			background.color = Color.white;
		}
		
		hasShopped = false;		
		tab = 0;
		
		DLC_Campaign dlcId = GameManager.Instance.GetCurrentPlaceDlcId();
		List<Item> items = specialItems.Count == 0 ? GameLibrary.Instance.GetItems(dlcId, true) : specialItems;
		
		// If the list holds no usable items, the screen opens on the equipment tab so the first
		// tab shown is not empty of usables.
		bool noUsables = items.FindAll(obj => obj.itemType == ItemType.Usable).Count == 0;
		
		if (noUsables)
		{
			tab = 1;
		}
			
		// Passing true forces the layout to apply even when landscapeMode already matches the
		// screen.
		SetBasedOnOrientation(true);
		
		UpdateScreen();
	}

	void SetBasedOnOrientation(bool start)
	{
		
		// An aspect ratio above 1.2 counts as landscape, so 1920x1080 gives 1.78 and is landscape,
		// while 768x1024 gives 0.75 and is portrait. In landscape the subwindow shifts left and
		// the stash panel is always shown, with its toggle button hidden. In portrait the panel is
		// hidden and the button brings it back.
		if((float)Screen.width / Screen.height > 1.2f)
		{
			// This only acts when the mode changes or at start, because it runs every FixedUpdate
			// and would otherwise keep resetting the stash panel.
			if(!landscapeMode || start)
			{
				landscapeMode = true;
				subwindow.transform.localPosition = new Vector3(-175,0,0);
				stashButton.SetActiveRecursively(false);
				Stash(true);
			}
		}
		else if((float)Screen.width / Screen.height <= 1.2f)
		{
			if(landscapeMode || start)
			{
				landscapeMode = false;
				subwindow.transform.localPosition = new Vector3(0,0,0);
				stashButton.SetActiveRecursively(true);
				Stash(false);
			}
		}	
	}

	void FixedUpdate()
	{
		float delta = Helper.TouchScroll();
		
		if(delta != 0)
		{
			slider.sliderValue += delta;
		}
		
		SetBasedOnOrientation(false);
	}
	
	void StopAnimation()
	{
		enchanterer.enabled=false;
		enchanterer.GetComponent<UISprite>().spriteName="interface_enchanter_lvl01";
		enchanterer.GetComponent<UISprite>().MakePixelPerfect();
	}

	void OnSliderChange(float value)
	{
		// Three rows are left out of the scroll range. With 8 rows, count is 5 and a slider value
		// of 1 shifts nest by 5 times -offset.y. With three or fewer rows nothing moves.
		int count = Mathf.Max(nest.transform.childCount-3, 0);
		nest.transform.localPosition = new Vector3(nest.transform.localPosition.x, value*count*-offset.y, nest.transform.localPosition.z);
	}

	void UpdateScreen()
	{		
		// Stopping the running rebuild first keeps it from adding rows from the old tab to the new
		// list.
		StopAllCoroutines();		
		StartCoroutine(UpdateScreenCoroutine());
	}
	
	IEnumerator UpdateScreenCoroutine()
	{
		slider.sliderValue = 0;
		
		tabBtn0.color = tab == 0 ? new Color(0.6f,1f,0.4f) : new Color(0.7f,0.7f,0.7f,0.4f);
		tabBtn1.color = tab == 1 ? new Color(0.6f,1f,0.4f) : new Color(0.7f,0.7f,0.7f,0.4f);
		
		// GetComponentsInChildren also returns nest itself, so it is skipped and only the rows are
		// destroyed.
		foreach (Transform child in nest.GetComponentsInChildren<Transform>())
        {
			if (child != nest.transform) Destroy(child.gameObject);
		}
			
		currentItems = new List<Item>();
		currentItemsBtns = new List<GameObject>();
		
		List<Item> itemList = specialItems.Count == 0 ? GameLibrary.Instance.GetItems(DLC_Campaign.Any, true) : specialItems;

		// This sorts by ascending price in place, which also reorders the specialItems list
		// itself.
		itemList.Sort((X,Y) => X.Price - Y.Price);
		
		foreach (Item i in itemList)
		{
			// hideOnStore only filters the general catalogue; a special list shows every item.
			if (specialItems.Count == 0 && i.hideOnStore) continue;
			
			if (tab == 0 && i.itemType != ItemType.Usable)
				continue;
			
			if (tab == 1 && i.itemType != ItemType.Equipment)
				continue;
			
			currentItems.Add(i);
			
			// index is the row's position in currentItems. It sets the row's layout slot and its
			// button value, and it is the index used later for the purchase.
			int index = currentItems.Count-1;
			
			GameObject listItem = (GameObject)Instantiate(listPrefab);
			currentItemsBtns.Add(listItem);
			listItem.transform.parent = nest.transform;
			// Row n sits at initialPosition + n * offset.
			listItem.transform.localPosition = initialPosition + offset * index;
			listItem.transform.localScale = Vector3.one;
			
			ScrollEnchanterList scroller = listItem.GetComponent<ScrollEnchanterList>();
			scroller.scrollBar = slider;
			scroller.nest = nest.transform;
			
			ItemEnchanterList iel = listItem.GetComponent<ItemEnchanterList>();
			
			listItem.GetComponent<GUIButton>().value = index;

			iel.itemName.text = Language.Get("Item_Name_"+i.name, "Items");
			iel.itemDescription.text = i.Description;
			if(i.HasRandomModifiers)
				iel.itemDescription.text += Language.Get("Enchanter_RandomMagicProprierties", "Interface");
			iel.itemSprite.spriteName = i.Image;
			iel.itemPrice.text = "[F0D209]&[000000]"+Helper.NumberToHuman(i.Price);		

			if (i.itemType != ItemType.Usable)
			{
				// Equipment above the player's topLevel shows its level in red and gets a lighter
				// background; usables show no level.
				iel.itemLevel.text = (i.levelRequirement > GameManager.Instance.topLevel ? "[DD2222]" : string.Empty) + "Lv."+i.levelRequirement;
				
				if(i.levelRequirement > GameManager.Instance.topLevel)
					iel.background.color = new Color(0.9f,0.9f,0.9f);
			}
			else
			{
				iel.itemLevel.text = string.Empty;
			}
			
			// Yielding once per row spreads the list build over several frames.
			yield return 1;
		}
	}
	
	void ChangeTab(int i)
	{
		// Picking the tab already shown does nothing, so the list is not rebuilt.
		if (tab != i)
		{
			tab = i;
			UpdateScreen();
		}
	}

	void PurchaseItem(int index)
	{
		// Checking for scroll gesture
        if (Mathf.Abs(Helper.TouchScroll()) > 0.2f) return;

		// The stash holds at most 20 entries, but an item already present as a key can still be
		// bought when it is full.
		if (GameManager.Instance.itemStash.Count >= 20 && !GameManager.Instance.itemStash.ContainsKey(currentItems[index]))
		{
			Helper.Alert(Language.Get("Stash_Full_Title", "Interface"), Language.Get("Stash_Full", "Interface"));
		}	
		else if (GameManager.Instance.gold >= currentItems[index].Price)
		{
			// ConfirmPurchaseItem is named as the callback of the question and reads this index.
			purchaseItemIndex = index;
			
			string message = Language.Get("Enchanter_BuyItem","Interface");
			message = message.Replace("[item]", "[22AA22]"+currentItems[index].itemName+"[000000]");
			message = message.Replace("[X]","[F0D209]&[000000]"+Helper.NumberToHuman(currentItems[index].Price)+"[000000]");
			
			// Buying an under-levelled item is allowed; the prompt only adds a warning.
			if(currentItems[index].levelRequirement > GameManager.Instance.topLevel)
				message += " "+Language.Get("Enchanter_BuyItem_Prerequesite","Interface");			
			
			Helper.Question("Buy item", message, gameObject, "ConfirmPurchaseItem");
		}		
		else
		{
			Helper.AlertGetMoreGold(Language.Get("OutOfGold", "Interface"), Language.Get("Enchanter_OutOfGold", "Interface"));
		}
	}
	
	void ConfirmPurchaseItem()
	{
		// Nothing is added to the stash unless SpendGold returns true.
		if (GameManager.Instance.SpendGold(currentItems[purchaseItemIndex].Price))
		{
			hasShopped = true;
			GameManager.Instance.AddItemToStash(currentItems[purchaseItemIndex]);
			currentItemsBtns[purchaseItemIndex].SendMessage("TweenBgColor");
			enchanterer.enabled=true;		
			// The enchanter animation plays for three seconds, then StopAnimation resets its
			// sprite.
			Invoke("StopAnimation",3f);
			
			// In landscape the stash panel is visible beside the shop, so its OnEnable is sent
			// again to refresh it after the new item is added.
			if(landscapeMode)
				ScreenHelper.Instance.GetScreen("Panel-PlayerStash").SendMessage("OnEnable");
			
			MetricsManager.Instance.SendData("ItemBought", currentItems[purchaseItemIndex].itemName);
			if (currentItems[purchaseItemIndex].itemType == ItemType.Usable)
                MetricsManager.Instance.SendData("GoldSpentWithConsumable", currentItems[purchaseItemIndex].Price.ToString());
			else
			    MetricsManager.Instance.SendData("GoldSpentWithEquipment", currentItems[purchaseItemIndex].Price.ToString());
		}
	}
	
	void Stash()
	{
		// This toggles the stash panel on and off, unlike the overload that sets it directly.
		ScreenHelper.Instance.GetScreen("Panel-PlayerStash").SetActiveRecursively( ! ScreenHelper.Instance.GetScreen("Panel-PlayerStash").active);
	}
	
	void Stash(bool b)
	{
		ScreenHelper.Instance.GetScreen("Panel-PlayerStash").SetActiveRecursively(b);
	}
	
	void Close()
	{
		if (hasShopped) ChatManager.Instance.RandomChat(ChatCategory.ExitEnchanterAfterBuying, 1f);
		
		ScreenHelper.Instance.GetScreen("Panel-PlayerStash").SetActiveRecursively(false);
		
		if(!ScreenHelper.Instance.GetScreen("Panel-PlayerStash").active || landscapeMode)
		{
			// Clearing specialItems makes the next opening show the general catalogue unless the
			// list is filled again.
			specialItems.Clear();
			gameObject.SetActiveRecursively(false);
		}
	}
}
