/*
 * Lets a stash or equipment slot be clicked, dragged and dropped onto another slot or the trash.
 * Indexes below 20 read the stash list, and 20 and up read the selected character's equipped
 * items. A static flag shared by every slot marks a drag. While a slot is dragged its collider is
 * removed so the pointer reaches the slot below, and the collider is restored on release or drop.
 */
using UnityEngine;

public class StashItemDrag : MonoBehaviour {

	public PlayerStash playerStash;
	public int index;
	
	public static bool isDragging = false;
	
	public Item item{
		get{
			if(index < 0){
				return null;
			}
			
			if(index < 20){
				return (playerStash.currentStash.Count > index) ? playerStash.currentStash[index] : null;
			}else{
				// A tavern member (index 5 and up) is not in players; PlayerOptions resolves both.
				Character c = PlayerOptions.Instance.playerSelectedGO;
				// For example, index 22 reads equippedItems[2].
				return c != null ? c.equippedItems[index - 20] : null;
			}
		}
	}
	
	void OnEnable() {
		if(!collider){
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().size = new Vector3(50,50,1);
		}
	}
	
	void Update () {
		// Restores a collider that a drag removed, once no slot is dragging.
		if(!isDragging && !collider){
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().size = new Vector3(50,50,1);
		}
	}
	
	void OnClick(){
		if(!isDragging){
			playerStash.ChooseItem(index);
		}
	}
	
	void OnDrag(Vector2 delta){
		if(item != null){
			isDragging = true;
			
			Destroy(collider);
			transform.position = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
			// The icon follows the pointer at z -5 instead of the resting z of -1.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5);
			
			if(playerStash.itemSelected != index){
				playerStash.ChooseItem(index);
			}
		}
	}
	
	void OnPress(bool isDown){
		if(!isDown && item != null){
			transform.localPosition = new Vector3(0, 0, -1);
			isDragging = false;	
	
			if(!collider){
				gameObject.AddComponent<BoxCollider>();
				gameObject.GetComponent<BoxCollider>().size = new Vector3(50,50,1);
			}
		}
	}
	
	void OnDrop(GameObject go){
		Character character = null;
		// If the main screen is not shown, character stays null and only the trash branch can run.
		if(PlayerOptions.Instance != null && PlayerOptions.Instance.mainScreen.activeSelf){
			character = PlayerOptions.Instance.playerSelectedGO;
		}

		StashItemDrag dragged = go.GetComponent<StashItemDrag>();
		// A stash item dropped on an equipment slot goes in only if it is equipment and the
		// character meets its level.
		if(dragged != null && dragged.index < 20 && index >= 20 && dragged.item != null && character != null){
			if(dragged.item.itemType == ItemType.Equipment){
				if(dragged.item.levelRequirement > character.level){
					Helper.Alert(Language.Get("Stash_EquipLevel_Title", "Interface"), Language.Get("Stash_EquipLevel", "Interface"));
				}
				else if(item == null){
					character.Equip(dragged.item, index - 20);
					
					playerStash.DeselectItem();
					
					ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", SendMessageOptions.DontRequireReceiver);
				}else if(item != null){
					Item old = character.equippedItems[index - 20];
					
					character.equippedItems[index - 20] = dragged.item;
					
					GameManager.Instance.RemoveItemFromStash(dragged.item);
					
					GameManager.Instance.AddItemToStash(old);
					
					SaveManager.Instance.SaveItems();
					SaveManager.Instance.SaveCharacters();
					
					playerStash.DeselectItem();
					
					ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", SendMessageOptions.DontRequireReceiver);
				}
			}else{
				Helper.Alert(Language.Get("Stash_ErrorOnEquip_Title", "Interface"), Language.Get("Stash_ErrorOnEquip", "Interface"));
			}
		}
		else if(dragged != null && dragged.index >= 20 && index >= 20 && dragged.item != null && character != null){
			playerStash.DeselectItem();
			
			character.MoveEquipment(dragged.index - 20, index - 20);
		}else if(dragged != null && dragged.index >= 20 && index < 20 && dragged.item != null && character != null){
			// With 20 stash entries, unequipping is refused unless the item is already a key in
			// the stash.
			if(GameManager.Instance.itemStash.Count >= 20 && !GameManager.Instance.itemStash.ContainsKey(dragged.item)){
				Helper.Alert(Language.Get("Stash_Full_Title", "Interface"), Language.Get("Stash_Full", "Interface"));
			}else{
				playerStash.DeselectItem();
				
				character.Unequip(dragged.item, dragged.index - 20);
				
				ScreenHelper.Instance.GetScreen("Panel-PlayerSheet").SendMessage("UpdateStats", SendMessageOptions.DontRequireReceiver);
			}
		//ITEM FROM STASH TO TRASH
		}else if(dragged != null && gameObject.name == "Trash"){
			playerStash.TrashItem(dragged.item);
			
			playerStash.DeselectItem();
		}
		
		// Every drop refreshes the stash view, and it refreshes the player view when a character
		// was found.
		playerStash.UpdateStash();
		
		if(character != null){
			playerStash.UpdatePlayer();
		}
		
		// The drop target also resets its own slot position and the shared drag flag.
		transform.localPosition = new Vector3(0, 0, -1);
		isDragging = false;	
		
		if(!collider){
			gameObject.AddComponent<BoxCollider>();
			gameObject.GetComponent<BoxCollider>().size = new Vector3(50,50,1);
		}
	}
}
