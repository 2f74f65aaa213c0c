using System.Collections.Generic;
using Melvator;
using Melvator.UnityUtils;
using Melvator.Util;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, in the current locale. Both sources hold the texts of every locale
/// ({ locale: { key: text } }): the basic texts shipped with the app are there from the title on,
/// the master data's texts are laid over them once it is downloaded. "locale|key" asks for the text
/// of another locale. A key without a text is shown as it is.
/// </summary>
public static class L
{
	const string BasicTextPath = "Assets/Basics/Text";
	const string LocalScriptFile = "LocalScript.qlt";
	const string TipPrefix = "Tip.";
	const string TipBasic = "Tip.Basic";

	static Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// The tips shown while loading, in the current locale.
	/// </summary>
	public static List<string> _TipScriptList = new List<string>();

	public static void InitBasicText()
	{
		TextAsset asset = Resources.Load<TextAsset>(BasicTextPath);
		texts = new Dictionary<string, Dictionary<string, string>>();
		if (asset != null)
		{
			Merge(asset.text);
		}
		InitTips();
	}

	public static void InitLocalScript()
	{
		Merge(ResourceHelper.LoadText(LocalScriptFile));
		InitTips();
	}

	public static string Get(string key, bool silent = false)
	{
		string text;
		return TryGet(key, out text, silent) ? text : key;
	}

	public static bool TryGet(string key, out string text, bool silent = false)
	{
		text = null;
		if (string.IsNullOrEmpty(key))
		{
			return false;
		}
		string locale = GameSettings.Locale;
		int split = key.IndexOf('|');
		if (split >= 0)
		{
			locale = key.Substring(0, split);
			key = key.Substring(split + 1);
		}
		Dictionary<string, string> table = Table(locale);
		if (table != null && table.TryGetValue(key, out text))
		{
			return true;
		}
		if (!silent)
		{
			Debug.LogWarning(string.Format("[L] no text for {0} in {1}", key, locale));
		}
		return false;
	}

	public static string Format(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}

	public static string Facility(string dataId)
	{
		return Get(string.Format("Facility.{0}", dataId));
	}

	public static string Item(string dataId)
	{
		return Get(string.Format("Item.{0}", dataId));
	}

	/// <summary>
	/// The texts of the locale; the first locale held stands in when none is chosen yet or it has no texts.
	/// </summary>
	static Dictionary<string, string> Table(string locale)
	{
		Dictionary<string, string> table;
		if (!string.IsNullOrEmpty(locale) && texts.TryGetValue(locale, out table))
		{
			return table;
		}
		foreach (var pair in texts)
		{
			return pair.Value;
		}
		return null;
	}

	static void Merge(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		var more = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
		if (more == null)
		{
			return;
		}
		foreach (var locale in more)
		{
			Dictionary<string, string> table;
			if (!texts.TryGetValue(locale.Key, out table))
			{
				texts[locale.Key] = table = new Dictionary<string, string>();
			}
			foreach (var text in locale.Value)
			{
				table[text.Key] = text.Value;
			}
		}
	}

	static void InitTips()
	{
		_TipScriptList = new List<string>();
		Dictionary<string, string> table = Table(GameSettings.Locale);
		if (table == null)
		{
			return;
		}
		foreach (var text in table)
		{
			if (text.Key.StartsWith(TipPrefix) && text.Key != TipBasic)
			{
				_TipScriptList.Add(text.Value);
			}
		}
	}
}
