// Stand-in for the NGUI UI kit's Localization: a KEY = text table read from Resources/Localization/<language>.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization {
	static Localization inst;
	readonly Dictionary<string, string> table = new Dictionary<string, string>();

	/// <summary>"Japanese" when the system language is Japanese, else "English".</summary>
	public string currentLanguage { get; private set; }

	/// <summary>Reloaded when the system language changes.</summary>
	public static Localization instance {
		get {
			string lang = Application.systemLanguage == SystemLanguage.Japanese ? "Japanese" : "English";
			if (inst == null || inst.currentLanguage != lang) inst = new Localization(lang);
			return inst;
		}
	}

	Localization(string lang) {
		currentLanguage = lang;
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", lang + ".txt");
		if (!File.Exists(path)) return;
		foreach (string line in File.ReadAllLines(path)) {
			int i = line.IndexOf('=');
			if (i <= 0 || line.StartsWith("//")) continue;
			table[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>The text for key; an unknown key returns itself.</summary>
	public string Get(string key) { return key != null && table.TryGetValue(key, out string v) ? v : key; }
}
