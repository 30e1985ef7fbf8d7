// Stand-in for NGUI's UILabel: a widget that shows a text. It keeps the text and the font settings;
// the printed size is worked out from the font size, with half-width Latin characters and
// full-width others, wrapped at the label's width.
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }

	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }

	/// <summary>Whether [rrggbb] colour and [-] tags in the text are markup rather than text.</summary>
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }

	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }

	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	/// <summary>Size of the text as printed: widest line and the height of all lines.</summary>
	public Vector2 printedSize { get { return Measure(mText); } }

	/// <summary>How much taller than the label the given text prints (0 when it fits).</summary>
	public int CalculateOffsetToFit(string text)
	{
		return Mathf.Max(0, Mathf.CeilToInt(Measure(text).y) - height);
	}

	Vector2 Measure(string s)
	{
		if (string.IsNullOrEmpty(s)) return Vector2.zero;
		if (mEncoding) s = StripTags(s);
		float widest = 0f;
		int lines = 0;
		foreach (string line in s.Split('\n'))
		{
			float x = 0f;
			lines++;
			foreach (char c in line)
			{
				float w = (c < 0x80 ? mFontSize * 0.5f : mFontSize) + mSpacingX;
				if (x > 0f && x + w > width) { widest = Mathf.Max(widest, x); x = 0f; lines++; }
				x += w;
			}
			widest = Mathf.Max(widest, x);
		}
		return new Vector2(widest, lines * mFontSize + (lines - 1) * mSpacingY);
	}

	static string StripTags(string s)
	{
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '[')
			{
				int end = s.IndexOf(']', i);
				if (end > i && IsTag(s.Substring(i + 1, end - i - 1))) { i = end; continue; }
			}
			sb.Append(s[i]);
		}
		return sb.ToString();
	}

	static bool IsTag(string t)
	{
		if (t == "-" || t == "b" || t == "/b" || t == "i" || t == "/i" || t == "u" || t == "/u" ||
			t == "s" || t == "/s" || t == "sub" || t == "/sub" || t == "sup" || t == "/sup") return true;
		if (t.Length != 6 && t.Length != 8) return false;
		foreach (char c in t) if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}
}
