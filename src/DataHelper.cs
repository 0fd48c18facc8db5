/*
 * Turns an int list into comma-separated text and back; empty text gives an empty list, and a part
 * that is not an integer makes int.Parse throw.
 */
using System.Collections.Generic;

/// <summary>
/// Int lists as comma-separated text for PlayerPrefs.
/// </summary>
public static class DataHelper
{
	public static string IntArrayToString(List<int> values)
	{
		return string.Join(",", values.ConvertAll(v => v.ToString()).ToArray());
	}

	public static List<int> StringToIntArray(string text)
	{
		List<int> values = new List<int>();
		foreach(string part in text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			values.Add(int.Parse(part));
		}
		return values;
	}
}
