/*
 * Loads localized strings from the tab-separated language table and serves lookups with
 * placeholder substitution. doLoad fills the shared static values table, which GetValue reads; a
 * missing key is returned lower-cased in its place.
 */
using UnityEngine;
using System;
using System.Collections;

public class Language : MonoBehaviour
{
	static public Hashtable values;
	public static string curLang = "ru";

	public static Language instance;
	void Awake()
	{
		instance = this;
	}
	public static void doLoad(string pLang = "")
	{
		if (pLang != string.Empty)
			curLang = pLang;

		Table langTable = Tables.GetTable("language");

		if (langTable.text == string.Empty)
		{
			Debug.Log("Language file not found");
			return;
		}

		if (values == null)
		{
			values = new Hashtable();
		}
		else
		{
			values.Clear();
		}

		int fieldNum = -1;

		// The first line is a header, and the column whose name matches curLang in any case
		// becomes fieldNum. Until a column matches, each following line is also searched as a
		// header.
		foreach (string line in langTable.lines)
		{
			string[] nodes = line.Split('\t');

			if (fieldNum == -1)
			{
				for (int curThing = 0; curThing < nodes.Length; curThing++ )
				{
					if (nodes[curThing].ToUpper() == curLang.ToUpper())
					{
						fieldNum = curThing;
						break;
					}
				}
			}
			else
			{
				if (nodes.Length > fieldNum && (nodes[0] != string.Empty))
					values[nodes[0].ToLower()] = nodes[fieldNum].Replace(@"\r", "\r\n");
			}
		}
	}

	public static string GetValue(string key)
	{
		return GetValue(key, string.Empty, string.Empty);
	}
	public static string GetValue(string key, string valueA)
	{
		return GetValue(key, valueA, string.Empty);
	}
	public static string GetValue(string key, string valueA, string valueB)
	{
		key = key.ToLower();

		if (key != string.Empty && values != null && (values.ContainsKey(key)))
		{
			string retVal = (string)values[key];

			// %n becomes a newline and a blank value falls back to the key; %a and %b are replaced
			// only when non-empty arguments are given.
			retVal = retVal.Replace("%n", "\n");

			if (retVal.Trim() == string.Empty)
				retVal = key;

			if (valueA != string.Empty)
				retVal = retVal.Replace("%a", valueA);

			if (valueB != string.Empty)
				retVal = retVal.Replace("%b", valueB);

			return retVal;
		}
		return key;
	}
}
