/*
 * Builds the boot scene by hand and runs it headless: each component gets its own object, created
 * inactive, so the lines below can set its fields before it wakes. The scene-1 callback sets a
 * flag that ends the frame loop early. The printed lines then read what the stub libraries
 * recorded, and the exit code is 0 only when the scene loaded.
 */
using System;
using Store;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the boot scene: its objects as the scene holds them, the project's quality
/// level names and scene 1, then frames until QualitySetter has loaded that scene.
/// </summary>
static class Program
{
	/// <summary>
	/// Add fills this list in call order, and that order is the activation order below.
	/// </summary>
	static readonly System.Collections.Generic.List<GameObject> bootObjects = new System.Collections.Generic.List<GameObject>();

	static void Main()
	{
		QualitySettings.SetNames("low", "medium", "high");
		bool sceneLoaded = false;
		SceneManager.RegisterScene("SelectionScreen", 1, () =>
		{
			sceneLoaded = true;
			Console.WriteLine("Host: scene 1 (SelectionScreen) loaded");
		});

		Font font = new Font("Standard");
		Add<QualitySetter>("QualitySetter");
		Add<LocaManager>("LocaManager");
		Add<FontManager>("FontManager").fontsets = new[] { new FontSet { id = "latin", fontStd = font, fontBold = font, fontCounter = font } };
		Add<OnlineTester>("OnlineTester");
		Add<IngameStore>("IngameStore").items = new[] { new IapItem { id = "horse_1", skuGoogle = "horse_1", coins = 50 } };
		Add<TrackingEvents>("TrackingEvents");
		Add<SceneLoader>("SceneLoader");
		CrossPromoWrapper crossPromo = Add<CrossPromoWrapper>("CrossPromoWrapper");
		crossPromo.configs = new[] { new CrossPromoWrapper.PlatformConfig { platform = CrossPromo.PlatformID.google, id = "horse-game" } };
		Add<StartScreenLogic>("StartScreenLogic").crossPromoWrapper = crossPromo;

		// The objects wake in the scene's order: loca and fonts before the start screen reads them.
		foreach (GameObject go in bootObjects)
		{
			go.SetActive(true);
		}

		// At most 600 frames of 1/60 s each, which is ten seconds of game time. The check runs
		// before each frame, so the loop ends right after the frame whose callback set
		// sceneLoaded.
		for (int frame = 0; !sceneLoaded && frame < 600; frame++)
		{
			EngineLoop.Frame(1f / 60f);
		}

		CrossPromo.Options options = CrossPromo.CrossPromo.CurrentOptions;
		Console.WriteLine("Host: quality level " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
		Console.WriteLine("Host: Facebook initialised " + Facebook.Unity.FB.IsInitialized + ", app activations " + Facebook.Unity.FB.ActivateAppCount);
		Console.WriteLine("Host: cross promotion " + options.id + " in '" + options.language + "', state " + CrossPromo.CrossPromoUI.GetState());
		Console.WriteLine("Host: loca texts read: '" + options.textStartButton + "', '" + options.textTitleBanner + "', '" + options.textParentPopup.Replace("\n", "\\n") + "', '" + options.textParentButton + "'");
		Console.WriteLine("Host: coins " + IngameStore.coins + ", online " + OnlineTester.online);
		// Exit code 1 means the scene was still not loaded after all 600 frames.
		Environment.Exit(sceneLoaded ? 0 : 1);
	}

	static T Add<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// Deactivated before AddComponent, so in Unity the component's Awake waits for
		// SetActive(true) and the caller can set its fields first.
		go.SetActive(false);
		bootObjects.Add(go);
		return go.AddComponent<T>();
	}
}
