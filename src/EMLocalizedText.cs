using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from Resources/Localization.txt ("key=text" lines, "\n" for a line break), read
/// on first use. A missing key gives the key itself, which Localized treats as missing.
/// </summary>
public static class EMLocalizedText
{
	private static Dictionary<string, string> mTexts;

	public static string Get(string key)
	{
		if(mTexts == null)
		{
			mTexts = new Dictionary<string, string>();
			foreach(string line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if(separator > 0 && !line.StartsWith("#"))
				{
					mTexts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
		}

		string text;
		return mTexts.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// Fills {0}, {1}, ... of the text with args.
	/// </summary>
	public static string Get(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}
}
