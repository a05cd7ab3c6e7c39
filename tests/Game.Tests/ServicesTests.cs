/*
 * Checks the start screen, cross-promotion setup, rewarded and interstitial ads, and analytics
 * tracking against the calls and counters the engine records (FB counts, IronSourceAgent records,
 * Analytics.Events). StartScreen builds a start screen with two Google configs. Ads brings up
 * RewardedAds with its own master mixer, and Volume reads that mixer's master volume. Sent formats
 * the recorded analytics events for comparison. Several tests build the objects inactive and
 * activate them last, so startup runs with every reference set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Store;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Config = CrossPromoWrapper.PlatformConfig;
using PlatformID = CrossPromo.PlatformID;

public class ServicesTests : EngineTest
{
	[Fact]
	public void StartScreenInitialisesFacebookOnceStartsTheHiddenPromoAndHidesTheStoreButton()
	{
		// Store UI objects are in place before the start screen starts, so its start button can be
		// checked afterwards.
		IngameStoreUI store = Inactive("IngameStoreUI").AddComponent<IngameStoreUI>();
		store.window = new GameObject("Window");
		store.startButton = new GameObject("StartButton");
		store.coinsText = new GameObject("Coins").AddComponent<Text>();
		store.gameObject.SetActive(true);
		SceneManager.RegisterScene("SelectionScreen", 1, () => { });

		StartScreenLogic first = StartScreen();

		// The first start screen initialises Facebook once and activates the app. It sets up cross
		// promotion with the free Google config ("horses") in English, in the Hidden state, and
		// hides the store start button.
		Assert.Equal(1, FB.InitCount);
		Assert.Equal(1, FB.ActivateAppCount);
		Assert.Equal("horses", CrossPromo.CrossPromo.CurrentOptions.id);
		Assert.Equal("en", CrossPromo.CrossPromo.CurrentOptions.language);
		Assert.Equal(CrossPromo.State.Hidden, CrossPromo.CrossPromoUI.GetState());
		Assert.False(store.startButton.activeSelf);

		// A second start screen, after loading scene 1, activates the app again but doesn't
		// initialise Facebook a second time.
		SceneManager.LoadScene(1);
		Run(0.02f);
		StartScreen();

		Assert.True(first != null);
		Assert.Equal(1, FB.InitCount);
		Assert.Equal(2, FB.ActivateAppCount);
	}

	[Fact]
	public void CrossPromoGetsTextsFontsLocaleAndOrdersAndSwitchesStateOnFocus()
	{
		string before = Environment.GetEnvironmentVariable("LANG");
		// LANG is restored right after LocaManager is created, so the locale must be read when the
		// manager is created.
		Environment.SetEnvironmentVariable("LANG", "de_AT.UTF-8");
		new GameObject("LocaManager").AddComponent<LocaManager>();
		Environment.SetEnvironmentVariable("LANG", before);
		FontSet fonts = new FontSet { id = "latin", fontStd = new Font("std"), fontBold = new Font("bold"), fontCounter = new Font("counter") };
		GameObject fontManager = Inactive("FontManager");
		fontManager.AddComponent<FontManager>().fontsets = new[] { fonts };
		fontManager.SetActive(true);
		CrossPromoWrapper wrapper = new GameObject("CrossPromoWrapper").AddComponent<CrossPromoWrapper>();
		// Of the three configs, the free Google one is picked, and its parental flag carries into
		// parentalMode.
		wrapper.configs = new[] { new Config { platform = PlatformID.amazon, id = "amazon" }, new Config { platform = PlatformID.google, full = true, id = "full" }, new Config { platform = PlatformID.google, id = "free", parental = true } };
		wrapper.canvasOrderBack = 1;

		wrapper.Init();

		CrossPromo.Options o = CrossPromo.CrossPromo.CurrentOptions;
		Assert.Equal("free", o.id);
		Assert.True(o.parentalMode);
		Assert.Equal("de", o.language);
		Assert.Equal(new[] { "Neuigkeiten", "Weitere Spiele", "Dieser Bereich ist für Eltern.\nBitte frag einen Erwachsenen.", "Ich bin erwachsen" }, new[] { o.textStartButton, o.textTitleBanner, o.textParentPopup, o.textParentButton });
		Assert.Equal(new[] { fonts.fontBold, fonts.fontCounter, fonts.fontStd, fonts.fontStd, fonts.fontBold, fonts.fontCounter }, new[] { o.fontStartButton, o.fontStartButtonCounter, o.fontParentPopup, o.fontParentButton, o.fontTitleBanner, o.fontParentCounter });
		Assert.True(o.setCanvasOrder);
		// A back canvas order of 1 gives the standard order 1 and the full order 2.
		Assert.Equal(2, o.canvasOrderFull);
		Assert.Equal(1, o.canvasOrderStandard);

		bool hudLocked = false;
		int granted = 0;
		CrossPromoWrapper.onLockedHUD = locked => hudLocked = locked;
		// Asking for focus switches the promotion to full. OnGetFocus then locks the HUD, and the
		// granted callback has run once by that point.
		o.requestFocusCallback(() => granted++);
		Assert.Equal(CrossPromo.State.full, CrossPromo.CrossPromoUI.GetState());
		wrapper.OnGetFocus();
		Assert.True(hudLocked);
		Assert.Equal(1, granted);
		// Releasing focus, or showing again, returns to start; Show(false) hides it.
		o.releaseFocusCallback();
		Assert.Equal(CrossPromo.State.start, CrossPromo.CrossPromoUI.GetState());
		CrossPromoWrapper.Show(false);
		Assert.Equal(CrossPromo.State.hide, CrossPromo.CrossPromoUI.GetState());
		CrossPromoWrapper.Show(true);
		Assert.Equal(CrossPromo.State.start, CrossPromo.CrossPromoUI.GetState());
	}

	[Fact]
	public void CrossPromoWithoutAFreeGoogleConfigOnlyLogsTheError()
	{
		List<string> errors = new List<string>();
		// Only warnings and errors are collected, so ordinary log lines don't count.
		Application.logMessageReceived += (text, stack, type) => { if (type != LogType.Log) errors.Add(text); };
		CrossPromoWrapper wrapper = new GameObject("CrossPromoWrapper").AddComponent<CrossPromoWrapper>();
		wrapper.configs = new[] { new Config { platform = PlatformID.google, full = true, id = "full" }, new Config { platform = PlatformID.amazon, id = "amazon" } };

		wrapper.Init();

		// Without a free Google config nothing is initialised, and exactly one error names the
		// platform.
		Assert.False(CrossPromo.CrossPromoUI.IsInit());
		Assert.Equal(new[] { "CrossPromoWrapper: no suitable config found for google" }, errors);
	}

	[Fact]
	public void RewardedVideosMuteWhileOpenAndCallTheirCallbackWhenTheRewardArrives()
	{
		IronSourceAgent.SetPlacementReward("DoublingRewardedVideo", "Doubling_Coins", 2);
		IronSourceAgent.SetPlacementReward("DefaultRewardedVideo", "Change Name", 1);
		AudioMixer mixer = Ads();
		List<string> calls = new List<string>();
		// The app key comes from ironSourceAndroidAppId on RewardedAds.
		Assert.Equal("horse-key", IronSourceAgent.AppKey);
		Assert.False(RewardedAds.IsRewardedVideoAvailable);
		IronSourceAgent.SetRewardedVideoAvailable(true);
		Assert.True(RewardedAds.IsRewardedVideoAvailable);

		// Each callback runs while the master volume is at -80, and the volume is back at 0
		// afterwards.
		RewardedAds.ShowDoubleCoinAmountAd(() => calls.Add("double " + Volume(mixer)));
		RewardedAds.ShowChangeNameAd(() => calls.Add("name " + Volume(mixer)));

		Assert.Equal(new[] { "double -80", "name -80" }, calls);
		Assert.Equal(0f, Volume(mixer));
	}

	[Fact]
	public void ARewardForAnotherPlacementCallsNothingAndACallbackRunsOnce()
	{
		IronSourceAgent.SetPlacementReward("DoublingRewardedVideo", "Doubling_Coins", 2);
		Ads();
		List<string> calls = new List<string>();
		// No video yet: the show fails and the change-name callback stays waiting.
		RewardedAds.ShowChangeNameAd(() => calls.Add("name"));
		IronSourceAgent.SetRewardedVideoAvailable(true);

		RewardedAds.ShowDoubleCoinAmountAd(() => calls.Add("double"));
		// The second doubling reward doesn't run the doubling callback again.
		IronSource.Agent.showRewardedVideo("DoublingRewardedVideo");

		Assert.Equal(new[] { "double" }, calls);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void InterstitialLoadsAtStartAndTheWorldMapShowsOneOnCloseOnlyWhenReady(bool ready)
	{
		// The interstitial is loaded once when the ads start. Closing the map shows it only when
		// it is ready. It mutes the master to -80 while open, loads another afterwards and
		// restores the volume to 0.
		IronSourceAgent.SetInterstitialAvailable(ready);
		AudioMixer mixer = Ads();
		float volumeWhileOpen = 0f;
		IronSourceEvents.onInterstitialAdOpenedEvent += () => volumeWhileOpen = Volume(mixer);
		GameObject popups = Inactive("PopupManager");
		WorldMapWindow map = Inactive("WorldMapWindow", popups.transform).AddComponent<WorldMapWindow>();
		map.popupIdentifier = "WorldMapWindow";
		map.headerText = new GameObject("Header").AddComponent<Text>();
		map.systemCoursesIcon = new GameObject("SystemIcon");
		map.userCoursesIcon = new GameObject("UserIcon");
		popups.AddComponent<PopupManager>();
		popups.SetActive(true);
		Assert.Equal(1, IronSourceAgent.InterstitialLoads);

		PopupManager.Instance.OpenPopupWindow("WorldMapWindow");
		Run(0.5f);
		PopupManager.Instance.ClosePopupWindow("WorldMapWindow");
		Run(0.5f);

		Assert.Equal(ready ? new[] { "DefaultInterstitial" } : new string[0], IronSourceAgent.ShownInterstitials);
		Assert.Equal(ready ? -80f : 0f, volumeWhileOpen);
		Assert.Equal(ready ? 2 : 1, IronSourceAgent.InterstitialLoads);
		Assert.Equal(0f, Volume(mixer));
	}

	[Fact]
	public void TrackingSendsEachGameEventWithItsFields()
	{
		new GameObject("TrackingEvents").AddComponent<TrackingEvents>();
		Run(0.02f);

		// Each event's fields are expected in the order given here. The purchase reports only its
		// item id.
		TrackingEvents.CourseFinishedEvent("Farm", true, 2, 3, 4);
		TrackingEvents.ShopOpenedEvent();
		TrackingEvents.HorseRenamedEvent();
		TrackingEvents.DoublePointsStartedEvent();
		TrackingEvents.DecorationBoughtEvent("fence_red");
		IngameStore.PurchaseCallback("horse_1", "EUR", 1.99f);
		TrackingEvents.HorseBrushedEvent();
		TrackingEvents.HorseStrokeEvent();
		TrackingEvents.HorseFedEvent();

		Assert.Equal(new[] { "courseEnded location=Farm isUser=True courseIndex=2 stars=3 timesBraked=4", "shopOpened", "horseRenamed", "doublePoints", "decorationBought decoration=fence_red", "storeItemBought storeItem=horse_1", "horseBrushed", "horseStroke", "horseFed" }, Sent());
	}

	[Fact]
	public void TimersAddUpAcrossAPauseAndAreSentOnLeavingEditingAndQuitting()
	{
		new GameObject("TrackingEvents").AddComponent<TrackingEvents>();
		// The 2.1 s before the sessions count only towards the total session time.
		Run(2.1f);
		TrackingEvents.StartLocationSession("Farm");
		TrackingEvents.StartEditorSession();
		Run(5.1f);
		EngineLoop.Pause(true);
		// The 60 s pause is left out of every timer: 5.1 + 3.1 = 8.2 reports 8, and 2.1 + 5.1 +
		// 3.1 = 10.3 reports 10.
		Run(60f);
		EngineLoop.Pause(false);
		Run(3.1f);
		CourseData timed = new CourseData(Path.Combine(dataPath, "mine.course"));
		timed.Save(new GameObject("Obstacles"), 30);

		// The course without a saved time sends no courseCreated event, but both courses count
		// towards the one edit reported on quit.
		TrackingEvents.EndEditorSession(new CourseData(Path.Combine(dataPath, "untimed.course")), "Farm");
		TrackingEvents.EndEditorSession(timed, "Farm");
		TrackingEvents.StopLocationSession();
		// Quitting sends the total session time and the edit count.
		Application.Quit();

		Assert.Equal(new[] { "courseCreated time=8 location=Farm", "locationTime time=8 location=Farm", "totalSessionTime time=10", "editorTotalEdits count=1" }, Sent());
	}

	static StartScreenLogic StartScreen()
	{
		GameObject go = Inactive("StartScreen");
		CrossPromoWrapper wrapper = go.AddComponent<CrossPromoWrapper>();
		// The free Google config's id, "horses", is the one cross promotion must report.
		wrapper.configs = new[] { new Config { platform = PlatformID.google, full = true, id = "horses-full" }, new Config { platform = PlatformID.google, id = "horses" } };
		StartScreenLogic logic = go.AddComponent<StartScreenLogic>();
		logic.crossPromoWrapper = wrapper;
		go.SetActive(true);
		return logic;
	}

	/// <summary>The scene's RewardedAds with its master mixer, past its first frame.</summary>
	static AudioMixer Ads()
	{
		AudioMixer mixer = new AudioMixer();
		RewardedAds ads = Inactive("RewardedAds").AddComponent<RewardedAds>();
		ads.mainAudio = new AudioMixerGroup(mixer);
		ads.ironSourceAndroidAppId = "horse-key";
		ads.gameObject.SetActive(true);
		// One frame lets RewardedAds start with its mixer and app key set, which also loads the
		// first interstitial.
		Run(0.02f);
		return mixer;
	}

	static float Volume(AudioMixer mixer)
	{
		float volume;
		// Reads the master volume: -80 while an ad mutes the game, 0 otherwise.
		mixer.GetFloat("mastervolume", out volume);
		return volume;
	}

	static IEnumerable<string> Sent()
	{
		// Each event becomes its name followed by key=value pairs, joined by spaces, in recorded
		// order.
		return Analytics.Events.Select(e => string.Join(" ", new[] { e.Name }.Concat(e.Data.Select(d => d.Key + "=" + d.Value))));
	}
}
