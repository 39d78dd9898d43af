/*
 * Lets the player type a code and redeem it. Input is upper-cased every frame into code, and
 * submitting more than two characters swaps the input panel for a waiting panel and starts a
 * coroutine. In debug builds the coroutine first tries the text as a developer cheat of the form
 * keyword=value. Otherwise a code with the required two-letter prefix is hashed and posted to the
 * redeem server, whose reply must be a whole number of gold. The screen closes at the end, with an
 * alert unless a cheat was applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedeemCodeScreen : MonoBehaviour
{
	public GameObject inputData;
	public GameObject waitingForServer;
	public UIInput uiInput;
	public string redeemUrl = "http://redeem.example/crypt/crypt.php";
	
	private string code;

	private void OnEnable()
	{
		uiInput.text = string.Empty;
		inputData.SetActive(true);
		waitingForServer.SetActive(false);		
	}

	private void Update()
	{
		// Upper-casing here is why every keyword and value comparison below ignores case.
		uiInput.text = uiInput.text.ToUpper();
		code = uiInput.text;
	}

	private void OnInput()
	{
		Redeem();
	}

	private void Redeem()
	{
		// Codes of two characters or fewer are ignored and the input panel stays up; the length
		// check also keeps Substring(0,2) below in range.
		if(code.Length > 2)
		{	
			inputData.SetActive(false);
			waitingForServer.SetActive(true);
			StartCoroutine(RedeemCoroutine());			
		}
	}

	private IEnumerator RedeemCoroutine()
	{
		if(Debug.isDebugBuild)
		{
			// A recognised cheat closes the screen without contacting the server; one that returns
			// false falls through to the normal redeem path.
			if(ParseCheats())
			{
				Close();
				yield break;
			}
		}
		
		if(code.Substring(0,2) == "BS")
		{   
			WWWForm form = new WWWForm();
			// Only the hash of the code is sent, not the code itself.
			form.AddField("hash", EncodeClientData.MakeHash(code));
			WWW www = new WWW(redeemUrl, form);
			
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error))
			{
				Helper.Alert(Language.Get("System_Failure_Title", "Interface"), Language.Get("System_Failure", "Interface"));
			}
			else
			{
				int goldAmount = 0;
				// Any reply that is not a whole number counts as failure; on success the gold is
				// added and the local file is saved.
				if(Int32.TryParse(www.text, out goldAmount))
				{
					GameManager.Instance.GainGold(goldAmount, false);
					Helper.Alert(Language.Get("System_Success_Title", "Interface"), Language.Get("System_Success", "Interface").Replace("[X]", "[228888]" + goldAmount + "[000000]"));
					Crypt.Instance.SaveLocalFile();
				}
				else
				{
					Helper.Alert(Language.Get("System_Failure_Title", "Interface"), Language.Get("System_Failure", "Interface"));
				}
			}
		}
		else
		{	
			Helper.Alert(Language.Get("System_Failure_Title", "Interface"), Language.Get("System_Failure", "Interface"));
		}				
		Close();
	}
	
	private void Close()
	{
		gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Returns true when a cheat was handled: gold, level, blacksmith and skills return false when
	/// their value does not parse or is not the expected word, while place, undone, done and reset
	/// return true even if nothing matched. Example: GOLD=500 sets gold to 500 and saves it.
	/// </summary>
	private bool ParseCheats()
	{
		string[] split;
		if(SplitCheat(out split))
		{
			if(CodeIsCheat("gold"))
			{
				int value;
				if(Int32.TryParse(split[1], out value))
				{	
					GameManager.Instance.gold = value;
					SaveManager.Instance.SaveGold();
					return true;
				}
			}
			else if(CodeIsCheat("level"))
			{			
				int value;
				if(Int32.TryParse(split[1], out value))
				{	
					foreach(KeyValuePair<int, Character> pair in GameManager.Instance.players)
					{
						pair.Value.level = value;
						// Unspent points become the new level minus the points already in skills,
						// e.g. level 10 with 6 used leaves 4.
						pair.Value.skillPoints = value - pair.Value.UsedSkillPoints;
					}					
					SaveManager.Instance.SaveCharacters();
					return true;
				}
			}
			else if(CodeIsCheat("place"))	
			{				
				Place p = GameManager.Instance.currentCampaign.GetPlaces(DLC_Campaign.Any).Find(X => X.name.ToLower() == split[1].ToLower());
				if(p != null)
				{
					GameManager.Instance.place = p.name;
				}
				return true;
			}
			else if(CodeIsCheat("undone"))	
			{				
				Quest q = GameManager.Instance.currentCampaign.Quests.Find(X => X.name.ToLower() == split[1].ToLower());
				if(q != null)
				{
					GameManager.Instance.RemoveQuestCompleted(q.name);
					// Undone clears the named quest and every quest before it in its chain; done
					// below marks the named quest and all of its follow-ups.
					while(q.previousQuest != null)
					{
						q = q.previousQuest;
						GameManager.Instance.RemoveQuestCompleted(q.name);
					}
				}
				return true;
			}	
			else if(CodeIsCheat("done"))	
			{				
				Quest q = GameManager.Instance.currentCampaign.Quests.Find(X => X.name.ToLower() == split[1].ToLower());
				if(q != null)
				{
					GameManager.Instance.AddQuestCompleted(q.name);
					while(q.followUp != null)
					{
						q = q.followUp;
						GameManager.Instance.AddQuestCompleted(q.name);
					}
				}
				return true;
			}	
			else if(CodeIsCheat("blacksmith"))
			{
				int value;
				if(Int32.TryParse(split[1], out value))
				{	
					GameManager.Instance.blacksmith.level = value;
					SaveManager.Instance.SaveBlacksmith();
					return true;
				}
			}
			else if(CodeIsCheat("skills"))
			{	
				if(split[1].Equals("divide", StringComparison.OrdinalIgnoreCase))
				{			
					foreach(KeyValuePair<int, Character> pair in GameManager.Instance.players)
					{
						int skillPointsAux = pair.Value.skillPoints;
						// Each skill gets a quarter of the starting unspent points by integer
						// division; with four skills, 10 points add 2 to each and leave 2 unspent.
						int dividedPoints = skillPointsAux / 4;
						foreach(Skill skill in pair.Value.skills)
						{
							skill.level += dividedPoints;
							skillPointsAux -= dividedPoints;						
						}
						pair.Value.skillPoints = skillPointsAux;
					}					
					SaveManager.Instance.SaveCharacters();
					return true;
				}
			}
			else if(CodeIsCheat("reset"))
			{	
				if(split[1].Equals("halloween", StringComparison.OrdinalIgnoreCase))
				{			
					foreach(Quest quest in GameManager.Instance.currentCampaign.Quests)
					{
						// Clears completion for every campaign quest whose name contains the fixed
						// word.
						if(quest.name.Contains("Halloween"))
						{
							GameManager.Instance.RemoveQuestCompleted(quest.name);
						}
					}
				}
				return true;
			}
		}
		return false;
	}
	
	private bool CodeIsCheat(string keyword)
	{
		return code != null && code.StartsWith(keyword, StringComparison.OrdinalIgnoreCase);
	}
	
	/// <summary>
	/// Splits on '=', so GOLD=500 gives two parts; returns true only when there is at least one
	/// '=', and split[1] is the value the cheats read.
	/// </summary>
	private bool SplitCheat(out string[] split)
	{
		split = new string[1];
		if(code != null)
		{
			split = code.Split(new char[] { '=' });
		}
		return split.Length > 1;
	}
}
