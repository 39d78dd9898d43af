/*
 * Keeps a string key-value save in an AES-encrypted file under Application.persistentDataPath and
 * syncs it with a copy on a web service. Values loads the file lazily and loads it again when the
 * data path changes. Each set or delete rewrites the whole file and stamps SaveTime.
 * CompareCloudAndLocal runs as a coroutine: it fetches the cloud copy, adopts it when it is newer
 * (unless told to upload), and otherwise sends the local one. Encrypt and Decrypt pass the
 * dictionary through JSON, AES with a fixed key and IV, and Base64.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Boomlagoon.JSON;
using Newtonsoft.Json;

public class Crypt
{
	private static Crypt instance;
	public static Crypt Instance { get { if(instance == null) instance = new Crypt(); return instance; } }

	public string cloudUrl = "https://api.publisher.example/sandbox/accounts/save";

	// A fixed key: this only keeps the local save from being edited by hand.
	private static readonly byte[] aesKey = Encoding.ASCII.GetBytes("Blacksmith-local-save-obfuscate!");
	private static readonly byte[] aesIV = Encoding.ASCII.GetBytes("save-file-iv-16b");

	private Dictionary<string, string> values;
	private string loadedPath;

	private string FilePath { get { return Path.Combine(loadedPath, "save.dat"); } }

	// The values of the save under the current Application.persistentDataPath (read again when it changes).
	private Dictionary<string, string> Values
	{
		get {
			// A missing or unreadable file gives an empty dictionary, which reaches disk only on
			// the next save.
			if(values == null || loadedPath != Application.persistentDataPath){
				loadedPath = Application.persistentDataPath;
				values = File.Exists(FilePath) ? Decrypt(File.ReadAllText(FilePath)) : null;
				if(values == null)
					values = new Dictionary<string, string>();
			}
			return values;
		}
	}

	public bool hasKey(string key)
	{
		return Values.ContainsKey(key);
	}

	public string getPlayerPrefs(string key)
	{
		string value;
		// A missing key reads as an empty string, never null.
		return Values.TryGetValue(key, out value) ? value : "";
	}

	public int getPlayerPrefsInt(string key)
	{
		return getPlayerPrefsInt(key, "0");
	}

	public int getPlayerPrefsInt(string key, string defaultValue)
	{
		int result;
		// The default applies only when the key is missing. A stored value that does not parse
		// gives 0: a missing key with default "5" gives 5, but a stored "abc" gives 0.
		return Int32.TryParse(hasKey(key) ? getPlayerPrefs(key) : defaultValue, out result) ? result : 0;
	}

	public void setPlayerPrefs(string key, string value)
	{
		Values[key] = value;
		SaveLocalFile();
	}

	public void deleteKey(string key)
	{
		// Removing an absent key writes nothing and leaves SaveTime alone.
		if(Values.Remove(key))
			SaveLocalFile();
	}

	// Stamps the save time ("SaveTime", UTC ticks) that CompareCloudAndLocal compares, and writes the file.
	public void SaveLocalFile()
	{
		Values["SaveTime"] = DateTime.UtcNow.Ticks.ToString();
		WriteFile();
	}

	private void WriteFile()
	{
		// loadedPath is set by reading Values, and both callers read Values before this runs.
		Directory.CreateDirectory(loadedPath);
		File.WriteAllText(FilePath, Encrypt(Values));
	}

	// Signs in with the account LoadingScreen stored, then keeps the newer of the local and the cloud save.
	public IEnumerator CompareCloudAndLocal(bool upload)
	{
		if(!PlayerPrefs.HasKey("paradoxEmail"))
			yield break;

		HTTP.Request get = CloudRequest("GET");
		get.Send();
		// Polls once a frame until the request ends or fails.
		while(!get.isDone && get.exception == null)
			yield return 1;
		if(get.exception != null){
			Debug.Log("Cloud save: " + get.exception.Message);
			yield break;
		}
		JSONObject response = JSONObject.Parse(get.response.Text);
		if(response == null || response.GetString("result") != "OK"){
			Debug.Log("Cloud save: " + get.response.Text);
			yield break;
		}

		Dictionary<string, string> cloud = Decrypt(response.GetString("save"));
		// The cloud copy wins only when it is strictly newer: cloud 200 against local 100 adopts
		// it, while a tie or two missing stamps (both 0) upload the local copy. The adopted copy
		// keeps its own SaveTime because WriteFile adds no stamp.
		if(!upload && cloud != null && SaveTime(cloud) > SaveTime(Values)){
			values = cloud;
			WriteFile();
			yield break;
		}

		HTTP.Request put = CloudRequest("PUT");
		// Base64 text is pure ASCII, so this encoding loses nothing.
		put.bytes = Encoding.ASCII.GetBytes(Encrypt(Values));
		put.Send();
		while(!put.isDone && put.exception == null)
			yield return 1;
		if(put.exception != null)
			Debug.Log("Cloud save: " + put.exception.Message);
	}

	private HTTP.Request CloudRequest(string method)
	{
		// The same Authorization JSON as LoadingScreen.LoginToCloud.
		JSONObject json = new JSONObject();
		json.Add("email", PlayerPrefs.GetString("paradoxEmail"));
		json.Add("sha256(password+salt)", PlayerPrefs.GetString("paradoxPassword"));
		JSONObject hawk = new JSONObject();
		hawk.Add("hawk", json);

		HTTP.Request request = new HTTP.Request(method, cloudUrl);
		request.SetHeader("Authorization", hawk.ToString());
		return request;
	}

	private static long SaveTime(Dictionary<string, string> save)
	{
		string text;
		long ticks;
		// A missing or non-numeric stamp counts as 0, the oldest possible.
		return save.TryGetValue("SaveTime", out text) && Int64.TryParse(text, out ticks) ? ticks : 0;
	}

	private static string Encrypt(Dictionary<string, string> save)
	{
		using(Aes aes = Aes.Create()){
			byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(save));
			return Convert.ToBase64String(aes.CreateEncryptor(aesKey, aesIV).TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	// null when the text is not a save.
	private static Dictionary<string, string> Decrypt(string text)
	{
		if(string.IsNullOrEmpty(text))
			return null;
		try{
			using(Aes aes = Aes.Create()){
				byte[] data = Convert.FromBase64String(text);
				byte[] plain = aes.CreateDecryptor(aesKey, aesIV).TransformFinalBlock(data, 0, data.Length);
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.UTF8.GetString(plain));
			}
		}catch(Exception){
			return null;
		}
	}
}
