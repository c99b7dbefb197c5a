// Stand-in for the right-to-left text library (RTL.GetText): breaks text into lines and puts Arabic/Hebrew lines into display order.
using System.Collections.Generic;
using System.Text;

public static class RTL
{
	/// <summary>
	/// Returns <paramref name="text"/> (logical order) broken into lines of at most <paramref name="maxCharsPerLine"/> characters.
	/// rightToLeft: each line is turned into display order (right-to-left runs reversed, runs of Latin letters and numbers kept left-to-right).
	/// hinduNumbers: the digits 0-9 are written as Arabic-Indic digits.
	/// wrapAtWords: lines are broken between words (a word longer than a line is split); otherwise every maxCharsPerLine characters.
	/// </summary>
	public static string GetText(string text, bool rightToLeft, bool hinduNumbers, int maxCharsPerLine, bool wrapAtWords)
	{
		if (string.IsNullOrEmpty(text)) return text;
		if (maxCharsPerLine < 1) maxCharsPerLine = 1;

		List<string> lines = new List<string>();
		foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
			BreakLine(paragraph, maxCharsPerLine, wrapAtWords, lines);

		for (int i = 0; i < lines.Count; i++)
		{
			if (hinduNumbers) lines[i] = ToHinduNumbers(lines[i]);
			if (rightToLeft) lines[i] = ToDisplayOrder(lines[i]);
		}
		return string.Join("\n", lines);
	}

	static void BreakLine(string line, int maxCharsPerLine, bool wrapAtWords, List<string> lines)
	{
		int start = 0;
		while (line.Length - start > maxCharsPerLine)
		{
			int breakAt = wrapAtWords ? line.LastIndexOf(' ', start + maxCharsPerLine, maxCharsPerLine + 1) : -1;
			if (breakAt > start)
			{
				lines.Add(line.Substring(start, breakAt - start));
				start = breakAt + 1;
			}
			else
			{
				lines.Add(line.Substring(start, maxCharsPerLine));
				start += maxCharsPerLine;
			}
		}
		lines.Add(line.Substring(start));
	}

	static string ToHinduNumbers(string line)
	{
		StringBuilder result = new StringBuilder(line.Length);
		foreach (char c in line)
			result.Append(c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
		return result.ToString();
	}

	static string ToDisplayOrder(string line)
	{
		// split into runs (logical order): a Latin run reaches from a Latin letter to the last Latin letter or digit before the
		// next right-to-left letter; a number run is digits with separators between them; the rest is right-to-left
		List<string> runs = new List<string>();
		List<bool> leftToRight = new List<bool>();
		int i = 0;
		while (i < line.Length)
		{
			int end;
			if (char.IsDigit(line[i]))
			{
				end = i + 1;
				while (end < line.Length && (char.IsDigit(line[end]) || (IsNumberSeparator(line[end]) && end + 1 < line.Length && char.IsDigit(line[end + 1]))))
					end++;
			}
			else if (IsLeftToRight(line[i]))
			{
				end = i;
				for (int j = i + 1; j < line.Length && !IsRightToLeft(line[j]); j++)
					if (IsLeftToRight(line[j])) end = j;
				end++;
			}
			else
			{
				end = i + 1;
				while (end < line.Length && !IsLeftToRight(line[end])) end++;
			}
			runs.Add(line.Substring(i, end - i));
			leftToRight.Add(IsLeftToRight(line[i]));
			i = end;
		}

		StringBuilder result = new StringBuilder(line.Length);
		for (int r = runs.Count - 1; r >= 0; r--)
		{
			if (leftToRight[r])
				result.Append(runs[r]);
			else
				for (int c = runs[r].Length - 1; c >= 0; c--) result.Append(Mirror(runs[r][c]));
		}
		return result.ToString();
	}

	static bool IsRightToLeft(char c)
	{
		if (char.IsDigit(c)) return false;
		return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	static bool IsLeftToRight(char c)
	{
		return char.IsLetterOrDigit(c) && !IsRightToLeft(c);
	}

	static bool IsNumberSeparator(char c)
	{
		return c == '.' || c == ',' || c == ':' || c == '/';
	}

	static char Mirror(char c)
	{
		switch (c)
		{
			case '(': return ')';
			case ')': return '(';
			case '[': return ']';
			case ']': return '[';
			case '{': return '}';
			case '}': return '{';
			case '<': return '>';
			case '>': return '<';
			default: return c;
		}
	}
}
