/*
 * Runs the account screen shown before the main scene. On start it applies the saved language,
 * then clears any stored account details, sets the skip flag and loads Main. Login, Register and
 * Forgot take the cleaned input fields, store the email and a salted SHA-256 of the password in
 * PlayerPrefs, and start coroutines that call the service at accountsUrl. A failure shows an alert
 * and returns to the input view; a success loads Main.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using Boomlagoon.JSON;

public class LoadingScreen : MonoBehaviour
{
	public GameObject loginPanel,
					  input,
					  loading;
	public UILabel statusLabel;
	public UIInput email,
				   password;
	public GameObject cancelBtn;
	public string accountsUrl = "https://api.publisher.example/sandbox";
	
	
	void Start()
	{
		Screen.showCursor = true;
		PlayGamesPlatform.Activate();
		
		//CHECK LANGUAGE
		string lang = Crypt.Instance.getPlayerPrefs("LangCode");
		
		// The stored value is a full language name; anything not listed, including a missing
		// preference, falls through to English.
		if(lang == "Portuguese")
			Language.SwitchLanguage(LanguageCode.BR);
		else if(lang == "Spanish")
			Language.SwitchLanguage(LanguageCode.ES);
		else if(lang == "Italian")
			Language.SwitchLanguage(LanguageCode.IT);
		else if(lang == "German")
			Language.SwitchLanguage(LanguageCode.DE);
		else if(lang == "French")
			Language.SwitchLanguage(LanguageCode.FR);
		else
			Language.SwitchLanguage(LanguageCode.EN);
		
		loginPanel.SetActive(false);
		
		// ConfirmSkip wipes saved credentials, sets the skip flag and loads Main, so Start does
		// not show the login panel it has just hidden.
		ConfirmSkip();
		
	}

	void Update()
	{
		// Tab cleans both fields and then toggles focus between them; if neither field is
		// selected, focus goes to email.
		if(Input.GetKeyDown(KeyCode.Tab)){
			email.text = EmailString(email.text);
			password.text = PasswordString(password.text);
			if(email.selected){
				password.selected = true;
			}
			else{
				email.selected = true;
			}
		}
		
		// Return on the email field only moves focus to password; from anywhere else it cleans
		// both fields and tries to log in.
		if(Input.GetKeyDown(KeyCode.Return)){
			if(email.selected){
				password.selected = true;
			}
			else{
				email.text = EmailString(email.text);
				password.text = PasswordString(password.text);
				this.Login();
			}
		}
	}
	
	string EmailString(string input)
	{
		StringBuilder sb = new StringBuilder();
		foreach(char c in input){
			if(char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' || c == '+' || c == '@')
				sb.Append(c);
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Keeps only characters whose code is above 32, which drops spaces and control characters, so
	/// "pa ss\t" becomes "pass".
	/// </summary>
	string PasswordString(string input)
	{
		StringBuilder sb = new StringBuilder();
		foreach(char c in input){
			if(c != '\n' && c != '\t' && c != '\r' && c > 32)
				sb.Append(c);
		}
		return sb.ToString();
	}
	
	void ShowInput()
	{
		loginPanel.SetActiveRecursively(true);
		input.SetActiveRecursively(true);
		loading.SetActiveRecursively(false);
	}
	
	void ShowLoading()
	{
		statusLabel.text = Language.Get("Cloud_Connecting", "Interface");
		loginPanel.SetActiveRecursively(true);
		input.SetActiveRecursively(false);
		loading.SetActiveRecursively(true);
	}

	void Login()
	{
		// Does nothing if either field is empty. Otherwise it overwrites the stored credentials
		// and clears the skip flag, because LoginToCloud reads the credentials back from
		// PlayerPrefs.
		if(email.text.Length > 0 && password.text.Length > 0){
			PlayerPrefs.SetString("paradoxEmail", email.text);
			PlayerPrefs.SetString("paradoxPassword", Sha256encrypt(password.text));
			PlayerPrefs.DeleteKey("paradoxSkip");
			StartCoroutine( LoginToCloud() );
		}
	}
	
	void Skip()
	{
		Helper.Question(Language.Get("Cloud_Skip", "Interface"), Language.Get("Cloud_Skip_Description", "Interface"), gameObject, "ConfirmSkip", string.Empty);
	}
	
	void ConfirmSkip()
	{
		PlayerPrefs.DeleteKey("paradoxEmail");
		PlayerPrefs.DeleteKey("paradoxPassword");
		PlayerPrefs.SetString("paradoxSkip", "1");
		Application.LoadLevel("Main");
	}
	
	void Forgot()
	{
		// A reset needs an email; the confirmation shows the address and passes
		// ConfirmResetPassword by name.
		if(email.text.Length > 0){
			Helper.Question(Language.Get("Cloud_Forgot", "Interface"), Language.Get("Cloud_Forgot_Confirm", "Interface") + " " + email.text, gameObject, "ConfirmResetPassword", string.Empty);
		}else{
			Helper.Alert(Language.Get("Cloud_Forgot", "Interface"), Language.Get("Cloud_Forgot_FillEmail", "Interface"));
		}
	}
	
	void ConfirmResetPassword()
	{
		StartCoroutine( ResetPassword() );
	}
	
	IEnumerator ResetPassword()
	{
		JSONObject json = new JSONObject();
		json.Add("email", email.text);
		
		var header = new Hashtable();
		header["Content-Type"] = "application/json";
		
		// Giving WWW a body makes it send a POST; the JSON {"email": ...} goes as ASCII bytes. A
		// buttonless alert stays up until the request ends.
		WWW www = new WWW(accountsUrl + "/accounts/password-reset", System.Text.Encoding.ASCII.GetBytes(json.ToString()), header);
		GameObject go = Helper.AlertWithoutButton(Language.Get("Cloud_Forgot", "Interface"), Language.Get("Cloud_Connecting", "Interface"));
		yield return www;
		Destroy(go);
		
		if(!string.IsNullOrEmpty(www.error)){
			Helper.Alert(Language.Get("Cloud_Forgot_Failed", "Interface"), www.error);
			ShowInput();
		}else{
			JSONObject response = JSONObject.Parse(www.text);
			// Only a "result" of exactly "OK" counts as success; any other value is shown as the
			// failure text.
			if(response.GetString("result") == "OK")
				Helper.Alert(Language.Get("Cloud_Forgot", "Interface"), Language.Get("Cloud_Forgot_Success", "Interface"));
			else{
				Helper.Alert(Language.Get("Cloud_Forgot_Failed", "Interface"), response.GetString("result"));
				ShowInput();
			}
		}
	}
	
	void Cancel()
	{
		// Stops every coroutine on this behaviour, so a pending login, registration or reset is
		// abandoned.
		StopAllCoroutines();
		ShowInput();
	}
	
	void Register()
	{
		if(email.text.Length > 0 && password.text.Length > 0){
			Helper.Question(Language.Get("Cloud_Register", "Interface"), Language.Get("Cloud_Register_Confirm", "Interface") + " " + email.text, gameObject, "ConfirmRegister", string.Empty);
		}else{
			Helper.Alert(Language.Get("Cloud_Register", "Interface"), Language.Get("Cloud_FillOutForm", "Interface"));
			ShowInput();
		}
	}
	
	/// <summary>
	/// Saving first lets RegisterCoroutine, and any later login, read the same hashed value from
	/// PlayerPrefs.
	/// </summary>
	void ConfirmRegister()
	{
		ShowLoading();
		PlayerPrefs.SetString("paradoxEmail", email.text);
		PlayerPrefs.SetString("paradoxPassword", Sha256encrypt(password.text));
		PlayerPrefs.DeleteKey("paradoxSkip");
		StartCoroutine( RegisterCoroutine() );
	}
	
	IEnumerator RegisterCoroutine()
	{
		JSONObject json = new JSONObject();
		json.Add("auth-method", "hawk");
		json.Add ("email", PlayerPrefs.GetString("paradoxEmail"));
		json.Add ("sha256(password+salt)", PlayerPrefs.GetString("paradoxPassword"));
		
		var header = new Hashtable();
		header["Content-Type"] = "application/json";
		
		WWW www = new WWW(accountsUrl + "/accounts", System.Text.Encoding.ASCII.GetBytes(json.ToString()), header);
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error))
		{
			Helper.Alert(Language.Get("Cloud_Register_Failed", "Interface"), www.error);
			ShowInput();
		}
		else
		{
			JSONObject response = JSONObject.Parse(www.text);
			if(response.GetString("result") == "OK"){
				Application.LoadLevel("Main");
			}else{
				Helper.Alert(Language.Get("Cloud_Register_Failed", "Interface"), response.GetString("result"));
				ShowInput();
			}
		}
	}
	
	IEnumerator LoginToCloud()
	{
		// Without a stored email there is nothing to send, so the input view is shown.
		if(PlayerPrefs.HasKey("paradoxEmail")){
			
			ShowLoading();
			
			// Builds the hawk
			JSONObject json = new JSONObject();
			json.Add ("email", PlayerPrefs.GetString( "paradoxEmail" ));
			json.Add ("sha256(password+salt)", PlayerPrefs.GetString( "paradoxPassword" ) );
			
			// The credentials are nested as {"hawk": {"email": ..., "sha256(password+salt)": ...}}
			// and sent whole as the Authorization header of a GET.
			JSONObject hawk = new JSONObject();
			hawk.Add ("hawk", json);
			
			HTTP.Request request = new HTTP.Request("GET", accountsUrl + "/accounts/auth");
			request.SetHeader("Authorization", hawk.ToString() );
			request.Send();
			while(!request.isDone && request.exception == null){
				yield return 1;
			}
			if(request.exception != null){
				Helper.Alert(Language.Get("Cloud_Login_Failed", "Interface"), request.exception.Message);
				ShowInput();
			}else{
				JSONObject response = JSONObject.Parse(request.response.Text);
				if(response.GetString("result") == "OK"){
					// The cancel button is hidden, and Main loads only after Crypt's cloud and
					// local comparison coroutine has finished.
					cancelBtn.SetActive(false);
					statusLabel.text = Language.Get("Cloud_Downloading", "Interface");
					yield return StartCoroutine( Crypt.Instance.CompareCloudAndLocal(false) );
					Application.LoadLevel("Main");
				}else{
					// A failed login reads its message from "errorMessage", not "result".
					Helper.Alert(Language.Get("Cloud_Login_Failed", "Interface"), response.GetString("errorMessage"));
					ShowInput();
				}
			}
		}else{
			ShowInput();
		}
		
		yield break;
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes of phrase plus SALT, writes the 32-byte digest as 64 uppercase hex
	/// characters, then appends SALT again.
	/// </summary>
	string Sha256encrypt(string phrase)
	{
		
		string SALT = "YOUR_SALT_HERE";
		
		string inputString = phrase + SALT;
		
		UTF8Encoding encoder = new UTF8Encoding();
		SHA256Managed sha256hasher = new SHA256Managed();
		byte[] hashedDataBytes = sha256hasher.ComputeHash(encoder.GetBytes(inputString));
		return byteArrayToString(hashedDataBytes) + SALT;
		
	}
	
	private string byteArrayToString(byte[] inputArray)
	{
		StringBuilder output = new StringBuilder("");
		for (int i = 0; i < inputArray.Length; i++){
			// "X2" gives two uppercase hex digits per byte, so 10 becomes "0A".
			output.Append(inputArray[i].ToString("X2"));
		}
		return output.ToString();
	}
	
}
