using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames;
using PublisherServer;
using UnityEngine;
using Xunit;

// Accounts, cloud save, redeem codes and the games-service sign-in, against the stand-in server.
public class AccountTests : GameTest
{
	/// <summary>
	/// Stays null in tests that never call Serve, which is why Dispose uses ?. on it.
	/// </summary>
	Server srv;

	void Serve ()
	{
		srv = new Server();
		// BSDEMO is the only redeem code the server knows, worth 500 gold;
		// RedeemGainsTheServersGoldOrFails expects exactly that amount after redeeming it.
		srv.Start(Server.FreePort(), new Dictionary<string, int> { { "BSDEMO", 500 } });
		Scenes.ServerUrl = srv.Url;
	}

	public override void Dispose ()
	{
		srv?.Stop();
		base.Dispose();
	}

	// Holds the loading screen (with no Main scene yet, Start's automatic skip fails), shows and fills the form.
	void Form (string password = null, string email = "me@x.com")
	{
		// Fails the test on any error logged by earlier steps, checked before the engine is reset
		// and the scenes rebuilt.
		Assert.Empty(Engine.Errors);
		Engine.Reset();
		Engine.RegisterScene("Loading", Scenes.Loading);
		Load("Loading");
		Scenes.RegisterAll();
		Do("LoadingScreen ShowInput");
		if (password != null) Do("type email " + email, "type password " + password);
	}

	LoadingScreen Ls => UnityEngine.Object.FindObjectOfType<LoadingScreen>();
	string Level => Application.loadedLevelName;

	void Account ()
	{
		Form("pw");
		Do("LoadingScreen Register", "click Yes");
		Assert.Equal("Main", Level);
	}

	// "title: message" of the alert shown (closing it), else null.
	string Alert ()
	{
		Window w = Panel("Panel-Alert").GetComponent<Window>();
		// Null when the alert panel is inactive. Hiding it afterwards means a later call returns
		// null unless a new alert was shown, and the redeem test relies on that when it checks
		// "bs".
		string t = w.gameObject.activeSelf ? w.titleLabel.text + ": " + w.messageLabel.text : null;
		w.gameObject.SetActive(false);
		return t;
	}

	// An alert, and the form again.
	void Failed (string alert)
	{
		// A null alert also fails here, so an expected alert must really have been shown.
		Assert.StartsWith(alert, Alert());
		Assert.True(Ls.input.activeInHierarchy);
		Assert.Equal("Loading", Level);
	}

	[Fact]
	public void RegisterAsksThenCreatesTheAccountOnce ()
	{
		Serve();
		Form();
		Do("LoadingScreen Register");
		// The form is empty because Form was called without a password, so the server is never
		// asked.
		Failed("Register: Please fill");
		Account();
		Form("other");
		Do("LoadingScreen Register", "click Yes");
		// Same default e-mail with a different password, so the second registration must be
		// refused.
		Failed("Registration failed");
	}

	// Tab and Return clean the fields and move between them; Return on the password logs in.
	void Login (string data)
	{
		Application.persistentDataPath = data;
		Form("p w", "me @x.com");
		Do("key Tab", "key Return");
		Assert.Equal("me@x.com", Ls.email.text);
		Assert.True(Ls.password.selected);
		// Pressing Return directly, rather than through Do, lets the test step 0.02 s at a time
		// and see each status in turn.
		Input.PressKey(KeyCode.Return);
		Program.RunFor(0.02f);
		Assert.Equal("Connecting...", Ls.statusLabel.text);
		Program.RunFor(0.02f);
		Assert.StartsWith("Downloading", Ls.statusLabel.text);
		Program.RunFor(1);
		Assert.Equal("Main", Level);
		string salt = "YOUR_SALT_HERE";
		Assert.Equal("me@x.com", PlayerPrefs.GetString("paradoxEmail"));
		// The stored password is the uppercase hex SHA-256 of the cleaned password followed by the
		// salt, with the salt itself appended after the hash.
		Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("pw" + salt))) + salt, PlayerPrefs.GetString("paradoxPassword"));
	}

	[Fact]
	public void LoginAuthorisesAndTheNewerOfCloudAndLocalSaveWins ()
	{
		Serve();
		Account();
		// Two data folders act as two devices. "A" is saved first in a, then "B" later in b, so B
		// is the newer save.
		string a = Application.persistentDataPath, b = a + "-b";
		Crypt.Instance.setPlayerPrefs("Note", "A");
		Application.persistentDataPath = b;
		Crypt.Instance.setPlayerPrefs("Note", "B");
		Login(a);
		Login(b);
		// b's local B is the newer one and is kept.
		Assert.Equal("B", Crypt.Instance.getPlayerPrefs("Note"));
		Login(a);
		// Logging in on a again still gives B: the newer cloud save beats a's older local A.
		Assert.Equal("B", Crypt.Instance.getPlayerPrefs("Note"));
	}

	[Fact]
	public void WrongPasswordNoServerOrCancelGoBackToTheForm ()
	{
		Serve();
		Account();
		Form("bad");
		Do("LoadingScreen Login");
		Failed("Login failed: Wrong");
		Do("type password pw");
		// Starts a login and cancels it at once. After a second the form is still up and the level
		// is still Loading, so the cancelled login never reached Main.
		Program.Find("LoadingScreen").SendMessage("Login");
		Do("LoadingScreen Cancel", "wait 1");
		Assert.True(Ls.input.activeInHierarchy);
		Assert.Equal("Loading", Level);
		srv.Stop();
		Form("pw");
		Do("LoadingScreen Login");
		// With the server stopped, only the "Login failed" prefix is checked, not the reason.
		Failed("Login failed");
	}

	[Fact]
	public void ForgotSendsTheResetToAKnownEmailOnly ()
	{
		Serve();
		Account();
		Form();
		Do("LoadingScreen Forgot");
		// Form was called without a password, so no e-mail was typed and Forgot only asks for one.
		Assert.Contains("type your e-mail", Alert());
		Do("type email who@x.com", "LoadingScreen Forgot", "click Yes");
		Failed("Password reset failed");
		Do("type email me@x.com", "LoadingScreen Forgot", "click Yes");
		Assert.Contains("on its way", Alert());
	}

	[Fact]
	public void SkipAsksThenForgetsTheAccount ()
	{
		Form();
		PlayerPrefs.SetString("paradoxEmail", "me@x.com");
		Do("LoadingScreen Skip");
		// Skip asks first; the level only changes after Yes, and the saved e-mail is removed then.
		Assert.Equal("Loading", Level);
		Do("click Yes");
		Assert.Equal("Main", Level);
		Assert.False(PlayerPrefs.HasKey("paradoxEmail"));
	}

	void Redeem (string code)
	{
		Do("open Panel-RedeemCode", "type code " + code);
		// The code is typed in lowercase, and the input shows it in uppercase.
		Assert.Equal(code.ToUpper(), Panel("Panel-RedeemCode").GetComponent<RedeemCodeScreen>().uiInput.text);
		Do("key Return");
	}

	string Saved (string key) => Crypt.Instance.getPlayerPrefs("0" + key);

	[Fact]
	public void RedeemGainsTheServersGoldOrFails ()
	{
		Serve();
		NewGame();
		Redeem("bsdemo");
		Assert.StartsWith("Success", Alert());
		Assert.Equal("500", Saved("gold"));
		Redeem("bs");
		// This code shows no alert at all, so Alert returns null.
		Assert.Null(Alert());
		foreach (string code in new[] { "bsnone", "xydemo" }) {
			Redeem(code);
			Assert.StartsWith("Failure", Alert());
		}
		srv.Stop();
		Redeem("bsdemo");
		Assert.StartsWith("Failure", Alert());
		// With the server down the known code fails, and the gold from the first redeem stays at
		// 500.
		Assert.Equal(500, GameManager.Instance.gold);
	}

	[Fact]
	public void CheatsApplyAndSaveInADebugBuildOnly ()
	{
		NewGame();
		// A player is added first, so that the level and skills cheats have players[0] to act on.
		Do("open Panel-NewPlayer", "set Panel-NewPlayer chairSelected 0", "click addButton", "click Yes");
		Redeem("gold=5");
		Assert.StartsWith("Failure", Alert());
		Debug.isDebugBuild = true;
		foreach (string c in new[] { "gold=x", "gold=77", "level=9", "skills=divide", "blacksmith=3", "done=quest-rats", "place=forest", "done=quest-halloween" })
			Redeem(c);
		Assert.StartsWith("Failure", Alert());
		Assert.Equal("77", Saved("gold"));
		Assert.Equal("Forest", Saved("place"));
		Assert.StartsWith("3;", Saved("blacksmith"));
		Assert.Contains("Quest-Minotaur", Saved("QuestsCompleted"));
		Assert.Contains("Quest-Halloween", Saved("QuestsCompleted"));
		Character boy = GameManager.Instance.players[0];
		Assert.Equal(9, boy.level);
		Assert.Contains(";9;", Saved("characters"));
		// With, for example, 3 skill points and skill levels 1, 0 and 2, the characters record
		// must contain ";3;1,0,2;".
		Assert.Contains(";" + boy.skillPoints + ";" + string.Join(",", boy.skills.ConvertAll(s => s.level)) + ";", Saved("characters"));
		Redeem("undone=quest-herbs");
		Redeem("reset=halloween");
		Assert.DoesNotContain("Quest-Rats", Saved("QuestsCompleted"));
		Assert.DoesNotContain("Halloween", Saved("QuestsCompleted"));
		Assert.Contains("Quest-Minotaur", Saved("QuestsCompleted"));
	}

	[Fact]
	public void GooglePlaySignInSyncsAndSharesTheDlcOwnership ()
	{
		// Set before StartGame, so the menu starts as on Android.
		Application.platform = RuntimePlatform.Android;
		StartGame();
		Crypt.Instance.setPlayerPrefs("Achievements", "ach-1");
		Do("click GooglePlay");
		Assert.True(Social.localUser.authenticated);
		// An achievement already saved locally is reported to the games service on sign-in.
		Assert.True(PlayGamesPlatform.Instance.progress.ContainsKey("ach-1"));
		Assert.False(DLCManager.IsOwned(DLC_Campaign.Halloween));
		Assert.False(SaveManager.Instance.GooglePlayOptOut);
		SaveManager.Instance.DlcCampaignBought(Campaign.HalloweenID);
		Do("click GooglePlay");
		Crypt.Instance.deleteKey("dlc_" + Campaign.HalloweenID);
		Do("click GooglePlay");
		// Ownership bought and synced earlier comes back from the cloud after the local key is
		// deleted.
		Assert.True(DLCManager.IsOwned(DLC_Campaign.Halloween));
		Do("Panel-MainMenu GooglePlayGamesLogout");
		Assert.False(Social.localUser.authenticated);
		Assert.True(SaveManager.Instance.GooglePlayOptOut);
	}

	[Fact]
	public void FailedSignInOptsOutAndTheUIsAreTheServices ()
	{
		Application.platform = RuntimePlatform.Android;
		StartGame();
		TextWriter console = Console.Out;
		StringWriter shown = new StringWriter();
		// Console output is captured, because the stub platforms only print when their UIs are
		// asked for. It is restored before the asserts, so a failing assert leaves the console as
		// it was.
		Console.SetOut(shown);
		Do("Panel-MainMenu GoogleAchievements", "Panel-MainMenu GoogleLeaderboards");
		// Local answers false to every sign-in, so this click must fail and opt the player out.
		Social.Active = new UnityEngine.SocialPlatforms.Local();
		Do("click GooglePlay");
		Console.SetOut(console);
		Assert.Contains("Play Games: achievements", shown.ToString());
		Assert.Contains("Play Games: leaderboards", shown.ToString());
		Assert.True(SaveManager.Instance.GooglePlayOptOut);
	}

	[Fact]
	public void CloudStateConflictKeepsAnOwnership ()
	{
		MainMenu.CloudListener l = new MainMenu.CloudListener((ok, owned) => { });
		// A 1 on either side wins: 0 against 1 gives 1, and 1 against empty gives 1. Only empty
		// against 0 gives 0.
		Assert.Equal(new byte[] { 1 }, l.OnStateConflict(0, new byte[] { 0 }, new byte[] { 1 }));
		Assert.Equal(new byte[] { 1 }, l.OnStateConflict(0, new byte[] { 1 }, new byte[0]));
		Assert.Equal(new byte[] { 0 }, l.OnStateConflict(0, new byte[0], new byte[] { 0 }));
	}

	[Fact]
	public void UrlEncodeEscapesAllButTheSafeCharacters ()
	{
		// Letters, digits and -_.~ stay as they are; a space becomes %20, not +, and the hex
		// digits are uppercase.
		Assert.Equal("a-Z_0.9~%20%2B%40%2F%3D", HTTP.URL.Encode("a-Z_0.9~ +@/="));
		Assert.Equal("%C3%A9%E2%82%AC%F0%9F%8E%B2", HTTP.URL.Encode("é€🎲")); // UTF-8 bytes
	}
}
