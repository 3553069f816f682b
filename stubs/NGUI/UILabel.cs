// Stand-in for NGUI 2.x UILabel: a widget that shows a text.
using System;
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";

	/// <summary>The text; null is kept as "", as NGUI does.</summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>
	/// Size of the printed text relative to the font size. There is no font here, so a glyph is taken
	/// as half the font size wide: x = half the characters of the longest line (NGUI color codes such as
	/// [ff0000] and [-] left out), y = the number of lines.
	/// </summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				int n = VisibleLength(line);
				if (n > longest) longest = n;
			}
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}

	static int VisibleLength(string line)
	{
		int n = 0;
		for (int i = 0; i < line.Length; ++i)
		{
			if (line[i] == '[')
			{
				int end = line.IndexOf(']', i);
				if (end == i + 2 && line[i + 1] == '-') { i = end; continue; }
				if (end == i + 7 && IsHex(line.Substring(i + 1, 6))) { i = end; continue; }
			}
			++n;
		}
		return n;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
		{
			if (!Uri.IsHexDigit(c)) return false;
		}
		return true;
	}
}
