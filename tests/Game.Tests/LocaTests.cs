/*
 * Checks how LocaManager picks a language from the device locale in LANG, falls back to English or
 * to no locale, and answers id lookups. It also checks how FontManager then chooses the font set
 * the loca names and requests every character the German texts use. Each test wakes a new
 * LocaManager through Boot, which sets LANG only for that Awake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocaTests : EngineTest
{
	/// <summary>
	/// Runs with FontManager woken before and after LocaManager; both orders must end with the
	/// latin set chosen.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void GermanDeviceGetsGermanTextsOnLabelsAndTheLatinFontsPreparedWithEveryCharacter(bool fontManagerFirst)
	{
		FontSet other = new FontSet { id = "other", fontStd = new Font("o"), fontBold = new Font("o"), fontCounter = new Font("o") };
		FontSet latin = new FontSet { id = "latin", fontStd = new Font("std"), fontBold = new Font("bold"), fontCounter = new Font("counter") };
		GameObject fonts = Inactive("FontManager");
		fonts.AddComponent<FontManager>().fontsets = new[] { other, latin };
		if (fontManagerFirst)
		{
			fonts.SetActive(true);
		}

		Boot("de_AT.UTF-8");
		GameObject label = Inactive("Label");
		Text text = label.AddComponent<Text>();
		label.AddComponent<LocaText>().id = "PARENTAL_INFO";
		label.SetActive(true);
		fonts.SetActive(true);

		// de_AT.UTF-8 becomes the system locale de-at, and its language part, de, picks the German
		// file.
		Assert.Equal("de-at", LocaManager.systemLocale);
		Assert.Equal("de", LocaManager.activeLocale);
		Assert.Equal("Dieser Bereich ist für Eltern.\nBitte frag einen Erwachsenen.", text.text);
		Assert.Same(latin.fontStd, FontManager.GetFont(FontType.standard));
		Assert.Same(latin.fontBold, FontManager.GetFont(FontType.bold));
		Assert.Same(latin.fontCounter, FontManager.GetFont(FontType.counter));
		// Every character of the German loca file, plus the digits, must be requested on the
		// standard and bold fonts; the counter font needs only the digits, and the set not chosen
		// gets nothing.
		string used = string.Concat(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "xml", "loca_de.xml")).Descendants("text").Select(t => t.Value)) + "0123456789";
		Assert.Contains('ü', used);
		Assert.Empty(used.Except(latin.fontStd.RequestedCharacters));
		Assert.Empty(used.Except(latin.fontBold.RequestedCharacters));
		Assert.Empty("0123456789".Except(latin.fontCounter.RequestedCharacters));
		Assert.Empty(other.fontStd.RequestedCharacters);
	}

	[Fact]
	public void AFontIdWithoutAFontSetLeavesTheFontsUnsetWithoutAnException()
	{
		List<LogType> logs = new List<LogType>();
		Application.logMessageReceived += (text, stack, type) => logs.Add(type);
		GameObject fonts = Inactive("FontManager");
		fonts.AddComponent<FontManager>().fontsets = new[] { new FontSet { id = "other", fontStd = new Font("o"), fontBold = new Font("o"), fontCounter = new Font("o") } };
		fonts.SetActive(true);

		Boot("de_AT.UTF-8");

		// The loca names a set that is not in the list, so no font is chosen and nothing throws.
		Assert.Null(FontManager.GetFont(FontType.standard));
		Assert.DoesNotContain(LogType.Exception, logs);
	}

	[Theory]
	[InlineData("fr_FR.UTF-8", "fr-fr")]
	[InlineData("it", "it")]
	public void LocaleWithoutFileFallsBackToEnglish(string lang, string system)
	{
		// No file exists for fr or it, so English is used while the system locale keeps the
		// device's value.
		Boot(lang);

		Assert.Equal(system, LocaManager.systemLocale);
		Assert.Equal("en", LocaManager.activeLocale);
		Assert.Equal("Warning", LocaManager.GetString("WARNING"));
	}

	[Fact]
	public void WithoutAnyLocaFileActiveLocaleEndsNullAndTextsAreUnknown()
	{
		// A prefix that matches no file leaves no locale at all.
		LocaManager.baseFileName = "xml/missing_";

		Boot("de_DE.UTF-8");

		Assert.Null(LocaManager.activeLocale);
		Assert.Equal("UNKNOWN_LOCA_Default.WARNING", LocaManager.GetString("WARNING"));
	}

	[Fact]
	public void IdRulesOfGetStringTryGetStringAndExists()
	{
		string text;
		// Before any LocaManager has woken, lookups give null and false.
		Assert.Null(LocaManager.GetString("WARNING"));
		Assert.False(LocaManager.TryGetString("WARNING", out text));

		Boot("en_GB.UTF-8");

		Assert.Equal("This area is for parents.\nPlease ask an adult to continue.", LocaManager.GetString("PARENTAL_INFO"));
		Assert.True(LocaManager.TryGetString("PARENTAL_INFO", out text));
		Assert.Equal(LocaManager.GetString("PARENTAL_INFO"), text);
		Assert.True(LocaManager.Exists("PARENTAL_INFO"));

		// Unknown ids come back marked with the Default category they were looked up in.
		Assert.Equal("UNKNOWN_LOCA_Default.NO_SUCH_TEXT", LocaManager.GetString("NO_SUCH_TEXT"));
		Assert.False(LocaManager.TryGetString("NO_SUCH_TEXT", out text));
		Assert.Null(text);
		Assert.False(LocaManager.Exists("NO_SUCH_TEXT"));

		Assert.Equal("ERROR", LocaManager.GetString(""));
		Assert.Equal("ERROR", LocaManager.GetString(null));
		Assert.False(LocaManager.TryGetString("", out text));

		// An id that already carries a category is used as it is.
		Assert.Equal("latin", LocaManager.GetString("Default.FONT"));
		Assert.True(LocaManager.Exists("Default.FONT"));
		Assert.Equal("UNKNOWN_LOCA_Menu.TITLE", LocaManager.GetString("Menu.TITLE"));
		Assert.False(LocaManager.Exists("Menu.TITLE"));
	}

	/// <summary>Wakes the scene's LocaManager on a device whose locale LANG gives.</summary>
	static void Boot(string lang)
	{
		// LANG is restored in finally, so an Awake that throws cannot leak the locale into later
		// tests.
		string before = Environment.GetEnvironmentVariable("LANG");
		Environment.SetEnvironmentVariable("LANG", lang);
		try
		{
			new GameObject("LocaManager").AddComponent<LocaManager>();
		}
		finally
		{
			Environment.SetEnvironmentVariable("LANG", before);
		}
	}
}
