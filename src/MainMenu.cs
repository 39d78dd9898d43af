/*
 * Runs the main menu. Awake records each element's starting position and removes the children for
 * other platforms. Each OnEnable restores those positions and slides the logo, buttons and mini
 * logos in on a staggered schedule; Close slides them out and deactivates the menu. A static flag
 * controls the Halloween campaign banner, and every write to it can only clear it. The nested
 * CloudListener turns Play Games cloud-state callbacks into a delegate that carries an ownership
 * bit kept in slot 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Static, so the static sign-in callback shares it and it lasts across scene loads. It starts
	/// true, and once cleared the banner stays hidden for the session.
	/// </summary>
	private static bool showHalloweenBanner = true;
	
	public GameObject logo,
					  halloweenDlcBanner,
					  btn1,
					  btn2,
					  btn3,
					  miniLogos;
	
	/// <summary>
	/// Starting world positions, restored before every MoveFrom so each opening starts from the
	/// same spot and not where the last tween stopped.
	/// </summary>
	private Vector3 ipLogo,
					ipBtn1,
					ipBtn2,
					ipBtn3,
					ipMiniLogos;
	
	private UISprite logoUIS = null;
	
	void Awake()
	{
		this.ipLogo = this.logo.transform.position;
		this.ipBtn1 = this.btn1.transform.position;
		this.ipBtn2 = this.btn2.transform.position;
		this.ipBtn3 = this.btn3.transform.position;
		this.ipMiniLogos = this.miniLogos.transform.position;
		
		// Desktop players keep btn3's "PC" child; all other platforms keep "Mobile".
		if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXPlayer)
			GameObject.Destroy(this.btn3.transform.FindChild("Mobile").gameObject);
		else
			GameObject.Destroy(this.btn3.transform.FindChild("PC").gameObject);
		
		// One mini logo survives: iOS on iPhone, Android on Android, "Others" everywhere else.
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			GameObject.Destroy(this.miniLogos.transform.FindChild("Others").gameObject);
			GameObject.Destroy(this.miniLogos.transform.FindChild("Android").gameObject);
		}else if(Application.platform == RuntimePlatform.Android){
			GameObject.Destroy(this.miniLogos.transform.FindChild("Others").gameObject);
			GameObject.Destroy(this.miniLogos.transform.FindChild("iOS").gameObject);
		}else{
			GameObject.Destroy(this.miniLogos.transform.FindChild("iOS").gameObject);
			GameObject.Destroy(this.miniLogos.transform.FindChild("Android").gameObject);
		}
		
		// Checks if the halloween dlc is already owned
		showHalloweenBanner &= !DLCManager.IsOwned(DLC_Campaign.Halloween);

	}
	
	void OnEnable()
	{
		this.ActivateButtons(true);
		
		this.logo.transform.position = this.ipLogo;
		// The logo drops in from local (0, 600, -1) at 0.5 s and leaves at 3.5 s over 1 s. The
		// banner then arrives at 4.5 s in the logo's starting spot.
		iTween.MoveFrom(this.logo, iTween.Hash("islocal", true, "position", new Vector3(0, 600, -1), "time", 0.3f, "delay", 0.5f, "easetype", iTween.EaseType.spring));
		iTween.MoveTo(this.logo, iTween.Hash("islocal", true, "position", new Vector3(0, 600, -1), "time", 1f, "delay", 3.5f, "easetype", iTween.EaseType.easeInExpo));
		ShowHalloweenBanner(4.5f);
		
		this.btn1.transform.position = this.ipBtn1;
		// Buttons and mini logos rise from world y = -5 at 0.5, 0.75, 1 and 1.25 s, each taking
		// 0.3 s.
		iTween.MoveFrom(this.btn1, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.3f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
		
		// btn1 is hidden when there is no saved game, after its tween has already been set up.
		if(!GameManager.Instance.hasSavedGame)
			this.btn1.SetActiveRecursively(false);
		
		this.btn2.transform.position = this.ipBtn2;
		iTween.MoveFrom(this.btn2, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.3f, "delay", 0.75f, "easetype", iTween.EaseType.easeOutExpo));
		
		this.btn3.transform.position = this.ipBtn3;
		iTween.MoveFrom(this.btn3, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.3f, "delay", 1f, "easetype", iTween.EaseType.easeOutExpo));
		
		this.miniLogos.transform.position = this.ipMiniLogos;
		iTween.MoveFrom(this.miniLogos, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.3f, "delay", 1.25f, "easetype", iTween.EaseType.easeOutExpo));
		
		logoUIS = logo.GetComponent<UISprite>();
	}
	
	void Update()
	{
		// Checked every frame, so the logo switches to the deluxe sprite as soon as the key
		// appears.
		if(Crypt.Instance.hasKey("isDeluxeEdition"))
		{
			logoUIS.spriteName = "logo_deluxe";
		}
		else
		{
			logoUIS.spriteName = "logo";
		}
	}
	
	/// <summary>
	/// A parameterless form, so it can be called by name through Invoke, which cannot pass
	/// arguments.
	/// </summary>
	void ActivateButtons()
	{
		this.ActivateButtons(true);
	}
	
	void ActivateButtons(bool state)
	{
		this.btn1.GetComponent<GUIButton>().enabled = state;
		this.btn2.GetComponent<GUIButton>().enabled = state;
	}
	
	void Close()
	{
		this.ActivateButtons(false);
		
		iTween.Stop(this.gameObject);
		
		iTween.MoveTo(this.logo, iTween.Hash("position", new Vector3(0, 5, 0), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		iTween.MoveTo(this.btn1, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		iTween.MoveTo(this.btn2, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		iTween.MoveTo(this.btn3, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		iTween.MoveTo(this.miniLogos, iTween.Hash("position", new Vector3(0, -5, 0), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		
		// The delay matches the 0.5 s exit tweens, so the menu deactivates just as they finish.
		this.Invoke("Deactivate", 0.5f);
	}
	
	void HideLogo()
	{
		iTween.MoveTo(this.logo, iTween.Hash("islocal", true, "position", new Vector3(0, 600, -1), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
	}
	
	void ShowHalloweenBanner(float delay)
	{
		halloweenDlcBanner.gameObject.SetActiveRecursively(showHalloweenBanner);
		if(showHalloweenBanner)
		{
			// The banner starts from the logo's initial world position, then falls in from local
			// (0, 600, -1) after the given delay.
			this.halloweenDlcBanner.transform.position = this.ipLogo;
			iTween.MoveFrom(this.halloweenDlcBanner.gameObject, iTween.Hash("islocal", true, "position", new Vector3(0, 600, -1), "time", 0.3f, "delay", delay, "easetype", iTween.EaseType.spring));
		}
	}
	
	void HideHalloweenBanner()
	{
		iTween.MoveTo(this.halloweenDlcBanner.gameObject, iTween.Hash("islocal", true, "position", new Vector3(0, 600, -1), "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeInExpo));
		showHalloweenBanner = false;
	}
	
	void BuyHalloweenDLC()
	{
		GameObject halloweenScreen = ScreenHelper.Instance.GetScreen("Panel-GetDlcCampaign");
		// Skipped while the purchase panel is open, so a second press does not start a second
		// watcher.
		if(!halloweenScreen.activeInHierarchy)
		{
			ScreenHelper.Instance.GetScreen("Panel-GetDlcCampaign").SetActiveRecursively(true);
			this.halloweenDlcBanner.SetActiveRecursively(false);
			StartCoroutine(RestoreDlcBannerAfterExit());
		}
	}
	
	IEnumerator RestoreDlcBannerAfterExit()
	{
		GameObject buyScreen = ScreenHelper.Instance.GetScreen("Panel-GetDlcCampaign");
		// Waits frame by frame for the panel to close, then checks ownership again, so a finished
		// purchase keeps the banner hidden.
		while(buyScreen.activeInHierarchy)
		{
			yield return null;
		}
		
		// Checks if the halloween dlc is already owned
		showHalloweenBanner &= !DLCManager.IsOwned(DLC_Campaign.Halloween);
		if(showHalloweenBanner)
		{
			this.halloweenDlcBanner.SetActiveRecursively(true);
		}
	}
	
	void Deactivate()
	{
		this.gameObject.SetActiveRecursively(false);
	}
	
	void BeholdSite()
	{
		Application.OpenURL("http://www.studio.example");
	}
	
	void ParadoxSite()
	{
		Application.OpenURL("http://www.publisher.example/");
	}

	void FacebookSite()
	{
		Application.OpenURL("http://www.facebook.com/KnightsofPenandPaper");
	}
	
	void GameCenterSite(){
		KoPPAchievement.showAchievements ();
	}
	
	void GooglePlayGamesLogin()
	{
		// Opts in before signing in: a sign-in that answers at once must not lose a failure's opt-out.
		SaveManager.Instance.GooglePlayOptOut = false;
		Social.localUser.Authenticate(GooglePlayGamesLoginResult);
	}
	
	public static void GooglePlayGamesLoginResult(bool ok)
	{
		// After a good sign-in, slot 0 is synced with the local Halloween ownership. A local owner
		// uploads a single byte 1. Otherwise the slot is loaded, and a true bit there records the
		// purchase locally and hides the banner. A failed sign-in sets the opt-out flag.
		if(ok)
		{
			KoPPAchievement.syncAchievements();
			// A direct cast; it gives null only when Social.Active is null, which the checks below
			// handle.
			var playGames = (GooglePlayGames.PlayGamesPlatform)Social.Active;
			
			// Checks if the halloween dlc is owned
			if (SaveManager.Instance.IsDlcCampaignOwned("kopp.dlc.halloween"))
			{
				Debug.Log("IsDlcCampaignOwned == true");
				byte[] data = new byte[1];
                data[0] = Convert.ToByte(true);
				
				if(playGames != null)
				{
					Debug.Log("UpdateState");
					playGames.UpdateState(0, data, new CloudListener((bool x, bool y) => {}));
				}
				else
				{
					Debug.Log("playGames == null");
				}
			}
			else
			{
				Debug.Log("IsDlcCampaignOwned == false");
				if(playGames != null)
				{
					Debug.Log("LoadState");
					playGames.LoadState(0, new CloudListener((bool success, bool isOwned) => {
						Debug.Log("Load complete: " + success + " _ " + isOwned);
						if(success && isOwned)
						{
							SaveManager.Instance.DlcCampaignBought("kopp.dlc.halloween");
							showHalloweenBanner = false;
							Debug.Log("Set as owned");
						}
						
					}));
				}
				else
				{
					Debug.Log("playGames == null");
				}
			}
		} else
		{
			SaveManager.Instance.GooglePlayOptOut = true;
		}
	}
	
	void GooglePlayGamesLogout()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		SaveManager.Instance.GooglePlayOptOut = true;
	}
	
	void GoogleAchievements()
	{
		Social.Active.ShowAchievementsUI();
	}
	
	void GoogleLeaderboards()
	{
		Social.Active.ShowLeaderboardUI();
	}
	
	void Exit()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Sends Play Games state callbacks to one Action: the first argument is success, the second
	/// the ownership bit from the first data byte.
	/// </summary>
	public class CloudListener : GooglePlayGames.BasicApi.OnStateLoadedListener 
	{
		private Action<bool, bool> del;
		
		public CloudListener(Action<bool, bool> del)
		{
			this.del = del;
		}
		
		public void OnStateLoaded(bool success, int slot, byte[] data)
		{
			bool result = false;
			// A failure or empty data reports false; any nonzero first byte counts as owned.
			if(success && data.Length > 0)
			{
				result = Convert.ToBoolean(data[0]);
			}
			
			del(success, result);
        }
		
		/// <summary>
		/// Merges by OR-ing the first bytes, so ownership on either side wins: local {0} and server
		/// {1} give {1}, and two empty arrays give {0}.
		/// </summary>
		public byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData)
		{
			bool result = false;
			if(localData.Length > 0)
			{
				result = Convert.ToBoolean(localData[0]);
			}
			if(serverData.Length > 0)
			{
				result = result || Convert.ToBoolean(serverData[0]);
			}
			
            return new byte[] {Convert.ToByte(result)};
		}
		
		public void OnStateSaved(bool success, int slot)
		{
			// A save reports only its success, with ownership passed as false.
			del(success, false);
		}
	}
}
