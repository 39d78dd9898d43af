// Stand-in for the engine (no rendering, physics or assets): time, input, screen, application, logging, prefs and resources, set or fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rnd = new();
		static int _seed;
		public static int seed { get => _seed; set { _seed = value; rnd = new System.Random(value); } }
		// 0..1, both ends included.
		public static float value => rnd.Next(16777217) / 16777216f;
		public static int Range(int min, int max) => min < max ? rnd.Next(min, max) : min;
		public static float Range(float min, float max) => min + (max - min) * value;
	}

	public static class Time
	{
		public static float deltaTime => Engine.FrameTime;
		public static float timeSinceLevelLoad => (float)(Engine.time - Engine.levelStart);
		public static int frameCount => Engine.frame;
	}

	public static class Screen
	{
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 600;
		public static bool showCursor { get; set; } = true;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	// Fed by the host: a pressed key is down during the next frame only; an axis keeps its value.
	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new(), down = new();
		static readonly Dictionary<string, float> axes = new();
		public static Vector3 mousePosition { get; set; }
		public static void PressKey(KeyCode key) => pressed.Add(key);
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
		internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
		internal static void EndFrame() => down.Clear();
		internal static void Clear() { pressed.Clear(); down.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
		// Set by Quit; the host reads it and stops.
		public static bool isQuitting { get; set; }
		public static string loadedLevelName { get; internal set; }

		// Done at the end of the current frame.
		public static void LoadLevel(string name) => LoadLevel(Engine.SceneIndex(name), name);
		public static void LoadLevel(int index) => LoadLevel(index, index.ToString());
		static void LoadLevel(int index, string what)
		{
			if (index < 0 || index >= Engine.SceneCount) Debug.LogError("Level " + what + " couldn't be loaded: no such scene");
			else Engine.pendingLevel = index;
		}
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static void Quit() { Console.WriteLine("Quit"); isQuitting = true; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	// Kept as JSON in PlayerPrefs.json under Application.persistentDataPath, written on every
	// change and read again when that path changes.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string file;

		static Dictionary<string, object> Data {
			get {
				string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (f == file) return data;
				file = f;
				data = new();
				if (File.Exists(f))
					foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)))
						data[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : kv.Value;
				return data;
			}
		}

		public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
		static void Set(string key, object value) { Data[key] = value; Save(); }
		public static void Save()
		{
			var d = Data;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonConvert.SerializeObject(d));
		}
	}

	// No assets: a blank placeholder of the asked type, named after the path's last part; a
	// GameObject is a template outside the scene, live only once instantiated.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new();

		public static Object Load(string path) => Load(path, typeof(GameObject));
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type t = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
			string key = t.FullName + ":" + path;
			if (cache.TryGetValue(key, out var o) && o) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (t == typeof(GameObject)) o = Engine.MakePrefab(new GameObject(name));
			else { o = (Object)Activator.CreateInstance(t, true); o.name = name; }
			return cache[key] = o;
		}
		// Forgets the placeholders; a later Load makes new ones.
		public static void UnloadUnusedAssets() => cache.Clear();
	}
}
