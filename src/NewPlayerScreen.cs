/*
 * Runs the screen for recruiting a new party member. It cycles through character types and classes
 * from GameLibrary, skipping any that are locked or already in use, shows the stats and skills of
 * the current pair, and charges gold when the player confirms. OnEnable resets both indices to -1
 * and steps forward once, so each opening starts on the first available pair, and every step ends
 * in UpdateStats, which also recomputes the cost. AddSelectedPlayer asks for confirmation, and
 * ConfirmAddPlayer then spends the gold and creates the player at chairSelected.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class NewPlayerScreen : MonoBehaviour {
		
	/// <summary>
	/// Indices into GameLibrary's playersTypes and playersClass; they are -1 only briefly, while
	/// OnEnable resets them before stepping forward.
	/// </summary>
	int charIndex = 0;
	int classIndex = 0;
	/// <summary>
	/// Nothing in this class assigns it; ConfirmAddPlayer passes it to both CreateNewPlayer and
	/// RandomChat.
	/// </summary>
	public int chairSelected = 0;
	
	public UILabel characterLabel;
	public UILabel classLabel;
	public UILabel attackLabel;
	public UILabel healthLabel;
	public UILabel magicLabel;
	public UILabel aggroLabel;
	public UILabel initiativeLabel;
	public UILabel criticalLabel;
	
	public UISprite charSprite;
	public UISprite classSprite;
	
	public List<GameObject> skillsBtns;
	public Transform selectedSkillArrow;
	public UILabel skillNameLabel;
	public UILabel skillDescriptionLabel;
	public UILabel addButton;
	
	/// <summary>
	/// Index into skills of the highlighted skill button.
	/// </summary>
	int skillSelected = 0;
	
	List<Skill> skills;
	/// <summary>
	/// Gold price computed by UpdateStats and charged by ConfirmAddPlayer, so it matches the pair
	/// last shown.
	/// </summary>
	int cost = 0;
	
	void OnEnable() {
		charIndex = -1;
		NextAvailableCharacter();
		classIndex = -1;
		NextAvailableClass();
	
	}
	
	/// <summary>
	/// Rebuilds the whole preview for the current charIndex and classIndex, flagging the library
	/// character as a player before its stats are read.
	/// </summary>
	void UpdateStats() {
	
		Character character = GameLibrary.Instance.playersTypes[charIndex];
		CharacterClass charClass = GameLibrary.Instance.playersClass[classIndex];
		character.isPlayer = true;
		
		// Slot 0 holds the character's passive skill and the class skills follow it; the loop
		// below reads five entries, so a class needs at least four skills.
		skills = new List<Skill>();
		skills.Add(character.passiveSkill);
		skills.AddRange(charClass.skills);
		
		for (int i = 0; i < 5; ++i) {		
			UISpriteAnimation spriteAnimation = skillsBtns[i].GetComponentInChildren<UISpriteAnimation>();
			spriteAnimation.enabled = false;
			spriteAnimation.namePrefix = skills[i].image;
			spriteAnimation.GetComponent<UISprite>().spriteName = skills[i].image;
			spriteAnimation.GetComponent<UISprite>().MakePixelPerfect();
		}
		// Reselecting slot 0 keeps the name and description in step with the rebuilt skill list.
		SelectSkill(0);
		
		characterLabel.text = character.charName;
		classLabel.text = charClass.className;
		attackLabel.text = charClass.GetAttack(character.level, character.isElite, false).ToString();
		healthLabel.text = charClass.GetMaxHP(character.level, character.isElite).ToString();
		magicLabel.text = charClass.GetMaxMP(character.level, character.isElite).ToString();
		// Exposure below 1 is appended to aggro as a percentage, e.g. aggro 3 with exposure 0.75
		// gives "3 (75%)"; at 1 or more only aggro shows.
		aggroLabel.text = charClass.aggro + (charClass.exposure < 1 ? " (" + (charClass.exposure * 100).ToString("0") + "%)" : string.Empty);
		initiativeLabel.text = charClass.initiative.ToString();
		criticalLabel.text = (charClass.critical*100).ToString("0") + "%";
		
		charSprite.spriteName = character.spriteName;
		charSprite.MakePixelPerfect();
		// MakePixelPerfect resets the sprite to its native size, so tripling afterwards gives a
		// fixed triple size instead of growing on each call.
		charSprite.transform.localScale = charSprite.transform.localScale * 3;
		
		classSprite.spriteName = charClass.poseSprite+"_front";
		// The class sprite sits on the character at hatOffset; FixedUpdate keeps it there while
		// the character sprite moves.
		classSprite.transform.position = charSprite.transform.position + character.hatOffset;
		classSprite.MakePixelPerfect();
		classSprite.transform.localScale = classSprite.transform.localScale * 3;
		
		// Price is the cube of (existing players minus one) times 10, capped at 250: 3 players
		// give 2^3*10 = 80, 5 give 640 capped to 250, and 1 gives 0.
		cost = Mathf.Min(Mathf.RoundToInt(Mathf.Pow(GameManager.Instance.allPlayers.Count-1,3)*10), 250);
		// The character's passive then removes a fraction of the price: with 0.25, 80 becomes 60.
		// The result is clamped at 0, and 0 shows the free label.
		cost = Mathf.Max(Mathf.RoundToInt(cost - cost*character.PassiveLessPlayerCost()), 0);
		// Without the five-player unlock, a party of three or more shows the locked text instead
		// of a price; AddSelectedPlayer repeats this check.
		if (!MasterManager.Instance.canHave5Players && GameManager.Instance.players.Count >= 3) {
			addButton.text = Language.Get("NewPlayer_Locked", "Interface");
		} else if (cost > 0) {
			addButton.text = Language.Get("NewPlayer_Add_Button", "Interface") + " [F0D209]&[000000]" + Helper.NumberToHuman(cost);
		} else {
			addButton.text = Language.Get("NewPlayer_Add_Button_Free", "Interface");
		}
	}
	
	/// <summary>
	/// Runs every physics step so the class sprite follows any movement of the character sprite.
	/// </summary>
	void FixedUpdate() {
	
		Character character = GameLibrary.Instance.playersTypes[charIndex];
		classSprite.transform.position = charSprite.transform.position + character.hatOffset;
	}
	
	/// <summary>
	/// Stops the old button's animation before starting the new one, so only one skill animates;
	/// the arrow moves to the button's x only.
	/// </summary>
	void SelectSkill(int index) {
		skillsBtns[skillSelected].GetComponentInChildren<UISpriteAnimation>().enabled = false;
		skillSelected = index;
		skillsBtns[skillSelected].GetComponentInChildren<UISpriteAnimation>().enabled = true;
		
		skillNameLabel.text = skills[index].SkillName;
		skillDescriptionLabel.text = skills[index].Description;
		selectedSkillArrow.position = new Vector3(skillsBtns[skillSelected].transform.position.x, selectedSkillArrow.position.y, selectedSkillArrow.position.z);
		if (skills[index].skillType == SkillType.Passive) {
			skillNameLabel.text += " (" + Language.Get("Sheet_Passive", "Interface") + ")";
		}
	}
	
	/// <summary>
	/// Steps forward with wraparound: from -1 with 4 types Repeat gives 0, and from 3 it gives 0
	/// again. It counts skipped entries, and after Count skips it alerts and closes without calling
	/// UpdateStats.
	/// </summary>
	void NextAvailableCharacter() {
	
		List<Character> list = GameLibrary.Instance.playersTypes;
		int i = 0;
		charIndex = Mathf.RoundToInt(Mathf.Repeat(charIndex+1, list.Count));
		while (AlreadyAddedPlayer(list[charIndex])) {
			charIndex = Mathf.RoundToInt(Mathf.Repeat(charIndex+1, list.Count));
			++i;
			if (i >= GameLibrary.Instance.playersTypes.Count) {
				Helper.Alert(Language.Get("NewPlayer_NoCharactersAvailable_Title", "Interface"), Language.Get("NewPlayer_NoCharactersAvailable", "Interface"));
				Close();
				return;
			}
		}
		UpdateStats();
	}
	
	/// <summary>
	/// Steps backward with wraparound (0 with 4 types gives 3), skipping unavailable types; it
	/// keeps no skip count, so at least one type must be available.
	/// </summary>
	void PreviousAvailableCharacter() {
		List<Character> list = GameLibrary.Instance.playersTypes;
		charIndex = Mathf.RoundToInt(Mathf.Repeat(charIndex-1, list.Count));
		while (AlreadyAddedPlayer(list[charIndex])) {
			charIndex = Mathf.RoundToInt(Mathf.Repeat(charIndex-1, list.Count));
		}
		UpdateStats();
	}
	
	/// <summary>
	/// Same forward walk as NextAvailableCharacter, over playersClass with AlreadyAddedClass,
	/// alerting and closing once every class has been skipped.
	/// </summary>
	void NextAvailableClass() {
	
		List<CharacterClass> list = GameLibrary.Instance.playersClass;
		int i = 0;
		classIndex = Mathf.RoundToInt(Mathf.Repeat(classIndex+1, list.Count));
		while (AlreadyAddedClass(list[classIndex])) {
			classIndex = Mathf.RoundToInt(Mathf.Repeat(classIndex+1, list.Count));
			++i;
			if (i >= GameLibrary.Instance.playersClass.Count) {
				Helper.Alert(Language.Get("NewPlayer_NoClassesAvailable_Title", "Interface"), Language.Get("NewPlayer_NoClassesAvailable", "Interface"));
				Close();
				return;
			}
		}
		UpdateStats();
	}
	
	/// <summary>
	/// Backward walk over classes; it keeps no skip count, so at least one class must be available.
	/// </summary>
	void PreviousAvailableClass() {
		List<CharacterClass> list = GameLibrary.Instance.playersClass;
		classIndex = Mathf.RoundToInt(Mathf.Repeat(classIndex-1, list.Count));
		while (AlreadyAddedClass(list[classIndex])) {
			classIndex = Mathf.RoundToInt(Mathf.Repeat(classIndex-1, list.Count));
		}
		UpdateStats();
	}
	
	/// <summary>
	/// Returns true for any character that cannot be chosen, not only duplicates: the special guest
	/// when the stored key is absent, a character whose quest list has no ever-completed quest, or
	/// one whose name matches a seated or tavern player.
	/// </summary>
	bool AlreadyAddedPlayer(Character character) {
	
		if (character.name == "Player-SpecialGuest" && !Crypt.Instance.hasKey("isDeluxeEdition")) {
			return true;
		}
		if (character.questPreRequesite.Count > 0) {
			// Exists makes the prerequisites alternatives, so any single completed quest unlocks
			// the character.
			if (!character.questPreRequesite.Exists((string obj) => { return GameManager.Instance.IsQuestEverBeenComplete(obj); })) {
				return true;
			}
		}
	
		// Both seated and tavern players are checked, so a character resting in the tavern cannot
		// be recruited twice.
		List<Character> other = new List<Character>(GameManager.Instance.players.Values);
		other.AddRange(GameManager.Instance.tavernPlayers);
		
		foreach (Character chara in other) {
			if (chara.name == character.name) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Class counterpart of AlreadyAddedPlayer: a class is blocked by unmet quests, an unowned DLC
	/// prerequisite, or a party or tavern member already using a class of the same name.
	/// </summary>
	bool AlreadyAddedClass(CharacterClass c) {
	
		if (c.questPreRequesite.Count > 0) {
			if (!c.questPreRequesite.Exists((string obj) => { return GameManager.Instance.IsQuestEverBeenComplete(obj); })) {
				return true;
			}
		}
		if (!DLCManager.IsOwned(c.dlcPreRequisite)) {
			return true;
		}
	
		List<Character> other = new List<Character>(GameManager.Instance.players.Values);
		other.AddRange(GameManager.Instance.tavernPlayers);
		
		foreach (Character chara in other) {
			if (chara.characterClass.name == c.name) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks the party limit, then replaces the [player] and [class] placeholders with colored
	/// names and passes this object and the name ConfirmAddPlayer to Helper.Question.
	/// </summary>
	void AddSelectedPlayer() {
	
		if (!MasterManager.Instance.canHave5Players && GameManager.Instance.players.Count >= 3) {
			Helper.Alert(Language.Get("NewPlayer_Title", "Interface"), Language.Get("NewPlayer_LockedDescription", "Interface"));
			return;
		}
	
		string question = Language.Get("NewPlayer_Confirmation", "Interface");
		question = question.Replace("[player]", "[44AA44]"+GameLibrary.Instance.playersTypes[charIndex].charName+"[000000]");
		question = question.Replace("[class]", "[44AA44]"+GameLibrary.Instance.playersClass[classIndex].className+"[000000]");
		Helper.Question(Language.Get("NewPlayer_Confirmation_Title", "Interface"), question, gameObject, "ConfirmAddPlayer", string.Empty);
	}
	
	void ConfirmAddPlayer() {
		// SpendGold reports whether the gold was available; only then is the player created, so a
		// failed payment leaves the party unchanged.
		if (GameManager.Instance.SpendGold(cost)) {
			GameManager.Instance.CreateNewPlayer(GameLibrary.Instance.playersTypes[charIndex], GameLibrary.Instance.playersClass[classIndex], chairSelected);
			// The chat category is parsed from the type name with '-' turned into '_', e.g.
			// "Player-SpecialGuest" becomes "Player_SpecialGuest"; Enum.Parse throws if no such
			// member exists.
			ChatManager.Instance.RandomChat((ChatCategory)Enum.Parse(typeof(ChatCategory), GameLibrary.Instance.playersTypes[charIndex].name.Replace('-','_')), 1, chairSelected);
			// An open tavern panel is told to repopulate its list.
			if (ScreenHelper.Instance.GetScreen("Panel-Tavern").activeSelf) {
				ScreenHelper.Instance.GetScreen("Panel-Tavern").SendMessage("PopulateTavern", false);
			}
			MetricsManager.Instance.SendData("NewPlayer", GameLibrary.Instance.playersTypes[charIndex].charName + " " + GameLibrary.Instance.playersClass[classIndex].className);
			Close();
		} else {
			Helper.AlertGetMoreGold(Language.Get("OutOfGold", "Interface"), Language.Get("NewPlayer_OutOfGold", "Interface"));
		}
	}
	
	/// <summary>
	/// Deactivating the object ends the screen; the next OnEnable resets the selection.
	/// </summary>
	void Close() {
		gameObject.SetActiveRecursively(false);
	}
	
	void OnDisable() {
		
	}
}
