/*
 * Lazily creates one shared instance on the first GetInstance call and reports whether Unity's
 * system language is any of its three Chinese values.
 */
using UnityEngine;

/// <summary>
/// Answers questions about the device language.
/// </summary>
public class LangManager {
	private static LangManager _instance;

	private LangManager()
	{

	}

	public static LangManager GetInstance() {
		if (_instance == null) {
			_instance = new LangManager();
		}
		return _instance;
	}

	public bool IsChinese() {
		return Application.systemLanguage == SystemLanguage.Chinese
			|| Application.systemLanguage == SystemLanguage.ChineseSimplified
			|| Application.systemLanguage == SystemLanguage.ChineseTraditional;
	}
}
