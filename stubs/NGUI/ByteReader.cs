// Stand-in for NGUI's ByteReader: reads text data line by line; ReadDictionary reads the
// "key = value" lines of a localization file.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
	readonly string[] mLines;
	int mLine;

	public ByteReader(byte[] bytes) { mLines = Split(bytes != null ? Encoding.UTF8.GetString(bytes) : ""); }
	public ByteReader(TextAsset asset) : this(asset != null ? asset.bytes : null) { }

	static string[] Split(string text) { return text.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'); }

	public bool canRead { get { return mLine < mLines.Length; } }

	public string ReadLine() { return canRead ? mLines[mLine++] : null; }

	/// <summary>Each "key = value" line (the first '=' splits; both sides trimmed, "\n" written as
	/// two characters becomes a new line); blank lines, "//" comments and lines without '=' are skipped.</summary>
	public Dictionary<string, string> ReadDictionary()
	{
		var dict = new Dictionary<string, string>();
		while (canRead)
		{
			string line = ReadLine();
			if (line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length == 0) continue;
			dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
