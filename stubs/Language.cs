// Stand-in for the localisation plug-in; not the real one: reads Languages/<language>.txt beside the binaries.
using System;
using System.Collections.Generic;
using System.IO;

public enum LanguageCode { EN, BR, ES, IT, DE, FR }

public static class Language
{
	static readonly string[] fileNames = { "English", "Portuguese", "Spanish", "Italian", "German", "French" };
	static Dictionary<string, string> strings;

	// A language without a file falls back to English.
	public static void SwitchLanguage (LanguageCode code)
	{
		string path = FilePath(code);
		if (!File.Exists(path)) { code = LanguageCode.EN; path = FilePath(code); }
		strings = new Dictionary<string, string>();
		if (!File.Exists(path)) return;
		// Lines "Sheet.Key=Text"; "\n" in the text is a line break.
		foreach (string line in File.ReadAllLines(path))
		{
			int eq = line.IndexOf('=');
			if (eq > 0 && !line.StartsWith("#")) strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
	}

	// A missing key returns the key itself.
	public static string Get (string key, string sheet)
	{
		if (strings == null) SwitchLanguage(LanguageCode.EN);
		string text;
		return strings.TryGetValue(sheet + "." + key, out text) ? text : key;
	}

	static string FilePath (LanguageCode code)
	{
		return Path.Combine(AppContext.BaseDirectory, "Languages", fileNames[(int)code] + ".txt");
	}
}
