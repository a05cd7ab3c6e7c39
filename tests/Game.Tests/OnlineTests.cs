/*
 * Exercises the game's network-facing parts on the engine loop: ConditionalActive objects and
 * OnlineTester callbacks following Application.internetReachability, and OnlineDebug posting log
 * lines to a local FormListener. It also covers the options menu sliding its start button and
 * opening the privacy page for the locale, the rate button, the cross-promo save path, and the
 * switched-off ad and analytics wrappers. The network tests add their callback after a first short
 * run, so only changes after startup are counted. FormListener collects bodies on pool threads,
 * and its Wait blocks in real time because posts finish outside the frame loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : EngineTest
{
	[Fact]
	public void ConditionalObjectsAndCallbacksFollowTheNetworkGoingAndComing()
	{
		new GameObject("OnlineTester").AddComponent<OnlineTester>();
		GameObject onlineOnly = new GameObject("OnlineOnly");
		GameObject offlineOnly = new GameObject("OfflineOnly");
		AddConditional(ConditionalActiveType.online, onlineOnly);
		AddConditional(ConditionalActiveType.offline, offlineOnly);
		// A short run lets the tester take its first reading before the callback is added.
		Run(0.02f);
		List<bool> calls = new List<bool>();
		OnlineTester.AddCallback(online => calls.Add(online));

		Assert.True(OnlineTester.online);
		Assert.True(onlineOnly.activeSelf);
		Assert.False(offlineOnly.activeSelf);

		// Going offline swaps the two objects within 0.05 s.
		Application.internetReachability = NetworkReachability.NotReachable;
		Run(0.05f);
		Assert.False(onlineOnly.activeSelf);
		Assert.True(offlineOnly.activeSelf);

		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Run(0.05f);
		Assert.True(onlineOnly.activeSelf);
		Assert.False(offlineOnly.activeSelf);
		// One call per change, in order; the state at startup is not reported.
		Assert.Equal(new[] { false, true }, calls);
	}

	[Fact]
	public void NoCallbackWithoutAChangeOfState()
	{
		// Starts offline, then becomes reachable through two networks in turn; only the first step
		// changes the online state.
		Application.internetReachability = NetworkReachability.NotReachable;
		new GameObject("OnlineTester").AddComponent<OnlineTester>();
		Run(0.02f);
		List<bool> calls = new List<bool>();
		OnlineTester.AddCallback(online => calls.Add(online));

		Run(0.1f);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Run(0.02f);
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Run(0.1f);

		Assert.Equal(new[] { true }, calls);
	}

	[Fact]
	public void DebugLogResetsAtAwakeAndPostsEveryLineInOrder()
	{
		using (var server = new FormListener())
		{
			// Logged before any OnlineDebug has woken; the reset at Awake drops it, so it never
			// appears in a post.
			OnlineDebug.Log("before awake");
			OnlineDebug debug = Inactive("OnlineDebug").AddComponent<OnlineDebug>();
			debug.url = server.Url;
			debug.project = "horses";
			debug.gameObject.SetActive(true);
			// Frames run faster than the clock here: each wait gives a post the second a device takes.
			server.Wait(1);

			OnlineDebug.Log("one");
			OnlineDebug.LogWarning("two");
			Run(1.1f);
			OnlineDebug.LogError("three");
			server.Wait(2);
			Run(1.1f);

			List<string> posts = server.Wait(3);
			// Posts are form encoded with newlines as %0A; one and two share a post because both
			// were logged before the next send.
			Assert.Equal("project=horses&action=reset", posts[0]);
			Assert.Equal("project=horses&action=message&value=one%0Atwo%0A", posts[1]);
			Assert.Equal("project=horses&action=message&value=three%0A", posts[2]);
		}
	}

	[Fact]
	public void DebugLogSendsAtMostOncePerSecondAndBuffersLinesWhileAPostIsOut()
	{
		using (var server = new FormListener())
		{
			OnlineDebug debug = Inactive("OnlineDebug").AddComponent<OnlineDebug>();
			debug.url = server.Url;
			debug.gameObject.SetActive(true);
			server.Wait(1);
			OnlineDebug.Log("a");

			// After one second the line still waits in the first buffer; two frames later it has
			// been sent and both buffers are empty.
			Run(1f);
			Assert.Equal("a\n", OnlineDebug.messages[0]);
			Run(2f / 60f);
			Assert.Equal(new[] { "", "" }, OnlineDebug.messages);
			server.Wait(2);

			OnlineDebug.Log("b");
			// Here the next line lands in the second buffer.
			Assert.Equal("b\n", OnlineDebug.messages[1]);
			Run(0.9f);
			// c joins b because less than a second has passed since the last send; at 1.1 s both
			// go out in one post.
			OnlineDebug.Log("c");
			Assert.Equal("b\nc\n", OnlineDebug.messages[1]);
			Run(0.2f);
			Assert.Equal(new[] { "", "" }, OnlineDebug.messages);
			server.Wait(3);

			// After a long idle spell, d goes out within one frame.
			Run(1.5f);
			OnlineDebug.Log("d");
			Run(1f / 60f);
			Assert.Equal(new[] { "", "" }, OnlineDebug.messages);

			List<string> posts = server.Wait(4);
			// Only the values after the reset post: a alone, then b and c together, then d.
			Assert.Equal(new[] { "a%0A", "b%0Ac%0A", "d%0A" }, posts.Skip(1).Select(p => p.Substring(p.IndexOf("value=") + 6)));
		}
	}

	[Theory]
	[InlineData("de_AT.UTF-8", "http://www.publisher.example/de/datenschutz/", "xml/loca_")]
	[InlineData("en_US.UTF-8", "http://www.publisher.example/en/privacy-policy/", "xml/loca_")]
	[InlineData("de_AT.UTF-8", "http://www.publisher.example/en/privacy-policy/", "xml/missing_")]
	public void OptionsMenuSlidesItsStartButtonAndOpensThePolicyOfTheLocale(string lang, string url, string locaFiles)
	{
		// The missing_ prefix leaves no locale, so the English policy is expected even on a German
		// device.
		LocaManager.baseFileName = locaFiles;
		string before = Environment.GetEnvironmentVariable("LANG");
		Environment.SetEnvironmentVariable("LANG", lang);
		new GameObject("LocaManager").AddComponent<LocaManager>();
		Environment.SetEnvironmentVariable("LANG", before);
		OptionsMenuUI ui = BuildOptionsMenu();
		GameObject button = ui.objStartButton;
		int clicks = 0;
		SceneManager.RegisterScene("SelectionScreen", 1, () => { });

		// Init succeeds, and loading scene 1, registered as SelectionScreen, shows the menu with
		// the start button still hidden.
		Assert.True(OptionsMenu.Init(() => clicks++));
		SceneManager.LoadScene(1);
		Run(0.02f);
		Assert.True(ui.gameObject.activeInHierarchy);
		Assert.False(button.activeSelf);

		OptionsMenu.SetState(OptionsMenu.State.start);
		// A quarter second into the slide the button is between 150 and 250; after 0.55 s it rests
		// at 300, where BuildOptionsMenu placed it.
		Run(0.25f);
		Assert.InRange(button.transform.position.y, 150f, 250f);
		Run(0.3f);
		Assert.Equal(300f, button.transform.position.y, 3);

		// One click opens the locale's policy once and calls the Init callback once.
		button.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { url }, Application.OpenedUrls);
		Assert.Equal(1, clicks);

		// Hide slides back the same way and deactivates the button at the end.
		OptionsMenu.SetState(OptionsMenu.State.hide);
		Run(0.25f);
		Assert.True(button.activeSelf);
		Assert.InRange(button.transform.position.y, 150f, 250f);
		Run(0.3f);
		Assert.False(button.activeSelf);
	}

	[Fact]
	public void OptionsMenuRefusesInitWithoutMenuAndSetStateBeforeInit()
	{
		// No OptionsMenu exists yet, so Init fails.
		Assert.False(OptionsMenu.Init(null));

		// The menu is in the scene and awake, but nothing has called Init yet.
		OptionsMenuUI ui = BuildOptionsMenu();
		ui.transform.parent.gameObject.SetActive(true);
		OptionsMenu.SetState(OptionsMenu.State.start);
		Run(0.6f);

		// SetState before Init leaves the menu uninitialised and the button hidden.
		Assert.False(OptionsMenu.initialized);
		Assert.False(ui.objStartButton.activeSelf);
	}

	[Fact]
	public void RateButtonOpensTheReviewPageAndShowsTheOutcome()
	{
		new GameObject("RateMyApp").AddComponent<RateMyApp>().appIdFreeGoogle = "com.example.horses";
		new GameObject("RateMyAppPluginTester").AddComponent<RateMyAppPluginTester>();
		Run(0.02f);
		// The tester shows its status label before any click.
		Assert.Equal(new[] { "rate my app status: click to show rate popup" }, GUI.LastLabels);

		GUI.Click("rate my app status: click to show rate popup");
		Run(0.05f);

		// The review page is the Play Store page built from appIdFreeGoogle.
		Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.example.horses" }, Application.OpenedUrls);
		Assert.Equal(new[] { "rate my app status: review page opened" }, GUI.LastLabels);
	}

	[Fact]
	public void CrossPromoSaveFileLivesInTheSavegameFolderOfTheDeviceFiles()
	{
		CrossPromoWrapper wrapper = new GameObject("CrossPromoWrapper").AddComponent<CrossPromoWrapper>();
		wrapper.configs = new[] { new CrossPromoWrapper.PlatformConfig { platform = CrossPromo.PlatformID.google, id = "horses" } };

		wrapper.Init();

		// Init creates files/savegame under the persistent data path the base class set, and both
		// the cross-promo save and InternalPath resolve there.
		string folder = Path.Combine(dataPath, "files", "savegame");
		Assert.True(Directory.Exists(folder));
		Assert.Equal(Path.Combine(folder, "crosspromo.sav"), Path.GetFullPath(CrossPromo.CrossPromo.CurrentOptions.pathSaveFile));
		Assert.Equal(Path.Combine(folder, "other.sav"), Path.GetFullPath(InternalPath.GetPath("other.sav")));
	}

	[Fact]
	public void SwitchedOffAdmobAndFlurryOnlyLogWhenTheGameCallsThem()
	{
		List<string> problems = new List<string>();
		// Anything other than a plain log counts, including warnings, errors and exceptions.
		Application.logMessageReceived += (text, stack, type) =>
		{
			if (type != LogType.Log)
			{
				problems.Add(text);
			}
		};
		GameObject services = new GameObject("Services");
		services.AddComponent<AdmobWrapper>();
		services.AddComponent<FlurryHandler>();
		Run(0.05f);

		// Pause and resume, every call and the final destroy all run while the services are
		// switched off.
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		AdmobWrapper.ShowIntertitial();
		FlurryHandler.AddSessionEvent("rides", 1, false);
		FlurryHandler.LogEvent("ride");
		FlurryHandler.LogEvent("ride", "course", "1");
		FlurryHandler.LogEvent("ride", new Dictionary<string, string>());
		FlurryHandler.StartTimedEvent("ride");
		FlurryHandler.instance.StartTimedEvent("ride", "course", "1");
		FlurryHandler.StartTimedEvent("ride", new Dictionary<string, string>());
		FlurryHandler.EndTimedEvent("ride");
		UnityEngine.Object.Destroy(services);
		Run(0.02f);

		Assert.Empty(problems);
	}

	static void AddConditional(ConditionalActiveType type, GameObject shown)
	{
		// Built inactive, so type and objects are set before Awake.
		GameObject go = Inactive("Conditional" + type);
		go.AddComponent<ConditionalActive>().type = type;
		go.GetComponent<ConditionalActive>().objects = new[] { shown };
		go.SetActive(true);
	}

	/// <summary>The scene's options menu: inactive until Init, its UI with the start button at y 300.</summary>
	static OptionsMenuUI BuildOptionsMenu()
	{
		GameObject menu = Inactive("OptionsMenu");
		OptionsMenuUI ui = Inactive("OptionsMenuUI", menu.transform).AddComponent<OptionsMenuUI>();
		ui.gameObject.SetActive(true);
		ui.objStartButton = new GameObject("StartButton");
		ui.objStartButton.AddComponent<RectTransform>();
		ui.objStartButton.transform.SetParent(ui.transform, false);
		ui.objStartButton.transform.position = new Vector3(100f, 300f, 0f);
		ui.objStartButton.AddComponent<Button>().onClick.AddListener(() => ui.OnClick(ui.objStartButton));
		menu.AddComponent<OptionsMenu>().ui = ui;
		return ui;
	}

	/// <summary>A small HTTP server on 127.0.0.1 that keeps the bodies of the forms posted to it.</summary>
	sealed class FormListener : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly List<string> bodies = new List<string>();
		public readonly string Url;

		public FormListener()
		{
			// Binding to port 0 lets the system choose a free port, and the probe is stopped so
			// that HttpListener can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/log/";
			listener.Prefixes.Add(Url);
			listener.Start();
			listener.BeginGetContext(OnRequest, null);
		}

		void OnRequest(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				// The next request is awaited before this one is read, so posts that arrive close
				// together are not missed.
				listener.BeginGetContext(OnRequest, null);
			}
			catch (Exception)
			{
				// When EndGetContext throws, as it can after Dispose closes the listener, the loop
				// stops.
				return;
			}
			using (StreamReader reader = new StreamReader(context.Request.InputStream))
			{
				string body = reader.ReadToEnd();
				// Callbacks run on pool threads while Wait reads on the test thread, which is why
				// access is locked.
				lock (bodies)
				{
					bodies.Add(body);
				}
			}
			// Closing the response completes the request the game sent.
			context.Response.Close();
		}

		/// <summary>Waits up to five seconds for this many posts and returns those that came.</summary>
		public List<string> Wait(int count)
		{
			// Polls every 20 ms; after five seconds it returns a copy that may hold fewer than
			// count bodies, so a missing post fails in the asserts instead of hanging.
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < 5000)
			{
				lock (bodies)
				{
					if (bodies.Count >= count)
					{
						break;
					}
				}
				System.Threading.Thread.Sleep(20);
			}
			lock (bodies)
			{
				return new List<string>(bodies);
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
