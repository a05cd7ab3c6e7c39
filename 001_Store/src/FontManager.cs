/*
 * Holds the active fonts for the current localisation and makes sure the glyphs its text needs are
 * rendered. LocaManager passes the used character set and a font id through SetLocaChars. Init
 * runs once both the characters and the component instance exist, whichever arrives second, by way
 * of Awake or SetLocaChars. Init picks the FontSet whose id matches, then requests the
 * localisation characters plus digits in the standard and bold fonts, and only digits in the
 * counter font.
 */
using UnityEngine;

[System.Serializable]
public class FontSet
{
	public string id;
	public Font fontStd;
	public Font fontBold;
	public Font fontCounter;
}

public class FontManager : MonoBehaviour
{
	public static Font fontStd { get; protected set; }
	public static Font fontBold { get; protected set; }
	public static Font fontCounter { get; protected set; }

	public FontSet[] fontsets;

	private static FontManager instance;
	private static int activeSet;
	private static string locaChars;
	private static string fontID;

	void Awake ()
	{
		instance = this;
		
		if (!string.IsNullOrEmpty(locaChars))
		{
			Init();
		}
	}

	public static void SetLocaChars(string _chars, string _fontID)
	{
		locaChars = _chars;
		fontID = _fontID;

		if (instance != null)
		{
			Init();
		}
	}

	private static void Init()
	{
		if (string.IsNullOrEmpty(fontID))
		{
			Debug.LogError("FontManager Init(): fontID empty!");
		}

		if (instance.fontsets == null || instance.fontsets.Length < 1)
		{
			Debug.LogError("FontManager Init(): no fontsets!");
			return;
		}

		// Fonts are replaced only when an id matches. Without a match the previous fonts stay, and
		// on first use they are null and nothing is prepared.
		activeSet = 0;

		for (int i = 0; i < instance.fontsets.Length; i++)
		{
			if (instance.fontsets[i].id.Equals(fontID))
			{
				fontStd = instance.fontsets[i].fontStd;
				fontBold = instance.fontsets[i].fontBold;
				fontCounter = instance.fontsets[i].fontCounter;
				break;
			}
		}

		if (fontStd == null)
		{
			Debug.LogError("FontManager Init(): no fontset for " + fontID);
			return;
		}

		fontStd.RequestCharactersInTexture(locaChars + "0123456789");
		fontBold.RequestCharactersInTexture(locaChars + "0123456789");
		fontCounter.RequestCharactersInTexture("0123456789");
	}

	/// <summary>
	/// Any type other than bold or counter maps to the standard font.
	/// </summary>
	public static Font GetFont(FontType _type)
	{
		switch (_type)
		{
			case FontType.bold: return fontBold;
			case FontType.counter: return fontCounter;
			default: return fontStd;
		}
	}
}
