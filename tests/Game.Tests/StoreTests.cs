/*
 * xUnit tests that build a store scene by hand (the store with three items, the store screen and
 * the coin counter) and drive it with simulated frames and clicks. They check the coin balance,
 * the purchase callbacks, the saved state across a restart, the timed bundle offer and the buy
 * button states. BuildScene must run before OpenStore, and both before any assertion on ui or
 * counter. Restart followed by BuildScene acts as a relaunch that reads back what the store saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Store;
using Stores.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests : EngineTest
{
	/// <summary>
	/// Reassigned by every BuildScene, so after Restart it refers to the new scene's screen.
	/// </summary>
	IngameStoreUI ui;
	CoinCounter counter;
	AudioSource coinSound;
	/// <summary>
	/// Setting its button queues exactly one click for the next frame's Update.
	/// </summary>
	Tap tap;

	[Fact]
	public void TheStoreListsItsItemsAndSellsForCoinsAndMoney()
	{
		// Prices are set before the scene builds; the money button is expected to show the
		// bundle's price formatted as "$3.99".
		FakeBilling.SetPrice("horse_1", 2.99m);
		FakeBilling.SetPrice("loc_paris", 1.99m);
		FakeBilling.SetPrice("bundle", 3.99m);
		BuildScene(Items());
		List<string> bought = new List<string>();
		// Only the first argument is recorded, and the assertions show it is the Google sku, not
		// the item id.
		IngameStore.PurchaseCallback += (id, currency, amount) => bought.Add(id);

		OpenStore();

		// The expected list order is not the order of the items array, and the bundle is the entry
		// selected on open, with its 120 coin price.
		Assert.Equal(new[] { "bundle", "loc_paris", "horse_1" }, Entries().Select(e => e.id));
		Assert.Equal("Starter pack", ui.titleText.text);
		Assert.Equal("$3.99", ui.buttonMoney.text.text);
		Assert.Equal("120", ui.buttonCoins.text.text);
		// A 48-hour window that just began reads 47:59:xx.
		Assert.StartsWith("47:59:", ui.offerTimeText.text);

		IngameStore.AddCoins(100);
		Assert.Equal("100", counter.cointCountText.text);
		// Entries are found by their localized title, which comes from the loca texts added in
		// BuildScene.
		Click(Entry("Black Beauty").button);
		Assert.Equal("A fast black horse.", ui.descriptionText.text);
		Click(ui.buttonCoins.button);
		Run(0.1f);
		// 100 coins minus horse_1's price of 50.
		Assert.Equal(50, IngameStore.coins);
		Assert.Equal(new[] { "sku.horse_1" }, bought);
		// The bundle is expected to leave the list once horse_1 is bought.
		Assert.Equal(new[] { "Paris", "Black Beauty" }, Entries().Select(e => e.description.text));

		Click(Entry("Paris").button);
		// FakeBilling does not pay yet, so this money purchase must fail, clear busy and leave the
		// item unbought.
		Click(ui.buttonMoney.button);
		Run(0.1f);
		Assert.False(IngameStore.busy);
		Assert.False(IngameStore.IsPurchased("loc_paris"));
		FakeBilling.Pays = true;
		Click(ui.buttonMoney.button);
		Run(0.1f);
		Assert.Equal(new[] { "sku.horse_1", "sku.loc_paris" }, bought);
		// Once paid, the bought item no longer offers a money button.
		Assert.False(ui.buttonMoney.gameObject.activeSelf);
	}

	[Fact]
	public void CoinsNeverGoBelowZeroAndOnlyARisePlaysTheCoinSound()
	{
		BuildScene(Items());
		OpenStore();
		Assert.True(IngameStore.AddCoins(30));
		Run(0.1f);
		// After 0.1 s the count text is still scaling back from startScale 1.5; by 0.6 s it rests
		// at one.
		Assert.NotEqual(Vector3.one, counter.sizeAnimation.MyRectTransform.localScale);
		Run(0.5f);
		Assert.Equal(Vector3.one, counter.sizeAnimation.MyRectTransform.localScale);

		// Each of these would take 30 coins below zero, so both are refused and the balance stays
		// 30.
		Assert.False(IngameStore.AddCoins(-31));
		Assert.False(IngameStore.RemoveCoins(31));
		Assert.Equal(30, IngameStore.coins);
		// 30 minus 20 minus 10 reaches exactly zero, which both removal paths allow.
		Assert.True(IngameStore.RemoveCoins(20));
		Assert.True(IngameStore.AddCoins(-10));
		Run(0.5f);
		Assert.Equal(0, IngameStore.coins);
		Assert.Equal("0", counter.cointCountText.text);
		Assert.Equal("0", ui.coinsText.text);
		// Of all the changes, only the +30 was a rise, so one sound.
		Assert.Equal(1, coinSound.OneShotCount);
	}

	/// <summary>
	/// Refusals: 49 coins is below horse_1's price of 50, horse_9 is not an item, and horse_1 is
	/// already owned.
	/// </summary>
	[Theory]
	[InlineData("horse_1", 49, false)]
	[InlineData("horse_9", 500, false)]
	[InlineData("horse_1", 500, true)]
	public void ARefusedPurchaseChangesNothing(string id, int coins, bool boughtBefore)
	{
		BuildScene(Items());
		OpenStore();
		IngameStore.AddCoins(coins);
		if (boughtBefore)
		{
			Assert.True(IngameStore.OnBuy(id, true));
		}
		List<string> bought = new List<string>();
		// Subscribed after the earlier buy, so only the refused attempt could add to the list.
		IngameStore.PurchaseCallback += (i, currency, amount) => bought.Add(i);
		int before = IngameStore.coins;
		// A snapshot of the saved purchases, to prove a refused buy writes nothing.
		string saved = PlayerPrefs.GetString(IngameStore.savekeyNew);

		Assert.False(IngameStore.OnBuy(id, true));
		Assert.Equal(before, IngameStore.coins);
		Assert.Empty(bought);
		Assert.Equal(saved, PlayerPrefs.GetString(IngameStore.savekeyNew));
		// Checks horse_1 even in the horse_9 case, so an unknown id must not change existing
		// items.
		Assert.Equal(boughtBefore, IngameStore.IsPurchased("horse_1"));
	}

	[Fact]
	public void ABundleBoughtWithCoinsUnlocksItsContentAndIsReadBackAfterARestart()
	{
		BuildScene(Items());
		List<string> unlocked = new List<string>();
		IngameStore.UnlockContentCallback += unlocked.Add;
		OpenStore();
		IngameStore.AddCoins(150);
		Click(ui.buttonCoins.button);
		Run(0.1f);
		// 150 coins minus the bundle's 120.
		Assert.Equal(30, IngameStore.coins);
		// Buying the bundle marks its listed content and then the bundle itself; "noads" is not an
		// item, and it is expected to reach SpecialIapHandler and UnlockContentCallback instead.
		Assert.Equal(new[] { "horse_1", "loc_paris", "bundle" }, IngameStore.GetPurchasedIAPs());
		Assert.True(SpecialIapHandler.adsDisabled);
		Assert.Contains("noads", unlocked);

		// The relaunch must read the coins and purchases back from saved prefs.
		Restart();
		BuildScene(Items());
		OpenStore();
		Assert.Equal(30, IngameStore.coins);
		Assert.Equal("30", counter.cointCountText.text);
		Assert.Equal(new[] { "horse_1", "loc_paris", "bundle" }, IngameStore.GetPurchasedIAPs());
		Assert.True(SpecialIapHandler.adsDisabled);
		// The bundle stays hidden because its content is owned, and each remaining entry shows its
		// bought marker.
		Assert.Equal(new[] { "horse_1", "loc_paris" }, Entries().Select(e => e.id));
		Assert.True(Entries().All(e => e.bought.activeSelf));
	}

	[Theory]
	[InlineData(47, true)]
	[InlineData(49, false)]
	public void AnOfferWindowStartedBeforeRunsOnAndHidesTheBundleWhenOver(int hoursAgo, bool shown)
	{
		// Seeds the first-start key; 47 hours ago leaves about one hour of the 48-hour window
		// (00:59:xx), and 49 hours ago is past it, hiding the bundle and its timer.
		PlayerPrefs.SetString(IngameStore.savekeyFirstStart, DateTime.Now.AddHours(-hoursAgo).ToString("yyyy-MM-dd HH:mm:ss"));
		BuildScene(Items());
		OpenStore();
		Assert.Equal(shown, Entries().Any(e => e.id == "bundle"));
		Assert.Equal(shown, ui.offerTimer.activeSelf);
		if (shown)
		{
			Assert.StartsWith("00:59:", ui.offerTimeText.text);
		}
	}

	[Fact]
	public void TheFirstShowStartsTheOfferWindowAndARelaunchKeepsIt()
	{
		BuildScene(Items());
		// Before the first show the bundle is absent, since the window starts only when the store
		// is shown.
		Assert.DoesNotContain("bundle", Entries().Select(e => e.id));
		OpenStore();
		Assert.StartsWith("47:59:", ui.offerTimeText.text);

		// After a relaunch the saved start keeps the window open, so the bundle is listed even
		// before the store opens.
		Restart();
		BuildScene(Items());
		Assert.Contains("bundle", Entries().Select(e => e.id));
	}

	[Fact]
	public void BuyButtonsAreOffWhileBusyAndTheMoneyButtonWhileOffline()
	{
		BuildScene(Items());
		OpenStore();
		// Clicking through Tap happens inside a frame's Update, so the busy state can be seen
		// after one frame.
		tap.button = ui.buttonMoney.button;
		Run(1f / 60f);
		Assert.True(IngameStore.busy);
		Assert.False(ui.buttonMoney.button.interactable);
		Assert.False(ui.buttonCoins.button.interactable);
		Assert.Equal("Please wait...", ui.buttonCoins.text.text);
		// One more frame ends the attempt; no price is set in this test, and the expected label is
		// "$0.99".
		Run(1f / 60f);
		Assert.False(IngameStore.busy);
		Assert.True(ui.buttonMoney.button.interactable);
		Assert.Equal("$0.99", ui.buttonMoney.text.text);

		// Going offline must disable only the money button; the 200 coins cover the bundle's 120.
		Application.internetReachability = NetworkReachability.NotReachable;
		IngameStore.AddCoins(200);
		Run(1f / 60f);
		Assert.False(ui.buttonMoney.button.interactable);
		Assert.Equal("Offline", ui.buttonMoney.text.text);
		Assert.True(ui.buttonCoins.button.interactable);
		Click(ui.buttonCoins.button);
		// No Run here: the coin purchase is expected to complete within the click itself.
		Assert.True(IngameStore.IsPurchased("bundle"));
	}

	/// <summary>
	/// horse_1 costs 50 coins, loc_paris has no coin price, and the bundle costs 120 coins, holds
	/// both items plus "noads" and is offered for 48 hours.
	/// </summary>
	static IapItem[] Items()
	{
		return new[] {
			new IapItem { id = "horse_1", skuGoogle = "sku.horse_1", locaIdTitle = "STORE_HORSE_1", locaIdDescription = "STORE_HORSE_1_INFO", coins = 50 },
			new IapItem { id = "loc_paris", skuGoogle = "sku.loc_paris", locaIdTitle = "STORE_PARIS" },
			new IapItem { id = "bundle", skuGoogle = "sku.bundle", type = IapType.bundle, title = "Starter pack", description = "Everything", coins = 120, bundleContent = new[] { "horse_1", "loc_paris", "noads" }, hideIfContentBought = true, offerDurationHours = 48 },
		};
	}

	// The objects the selection scene holds for the store: online tester, loca, the store with its
	// items, the store screen and the coin counter.
	void BuildScene(IapItem[] items)
	{
		// The device's language picks the loca file; the items' texts join the English one.
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		// Appends three texts before the closing tag, with ids prefixed "Default." to match the
		// items' loca ids.
		string loca = ((TextAsset)Resources.Load("xml/loca_en")).text.Replace("</loca>",
			"<text id=\"Default.STORE_HORSE_1\">Black Beauty</text><text id=\"Default.STORE_HORSE_1_INFO\">A fast black horse.</text><text id=\"Default.STORE_PARIS\">Paris</text></loca>");
		// Re-registered under the same path, so LocaManager loads the extended file.
		Resources.Register("xml/loca_en", new TextAsset(loca));
		tap = new GameObject("EventSystem").AddComponent<Tap>();
		new GameObject("OnlineTester").AddComponent<OnlineTester>();
		new GameObject("LocaManager").AddComponent<LocaManager>();

		// Fields are set while the object is inactive, so Awake and OnEnable, which Unity runs on
		// activation, already see them.
		GameObject storeObject = Inactive("IngameStore");
		storeObject.AddComponent<IngameStore>().items = items;
		storeObject.SetActive(true);

		GameObject uiObject = Inactive("StoreUI");
		ui = uiObject.AddComponent<IngameStoreUI>();
		ui.animator = uiObject.AddComponent<Animator>();
		ui.window = new GameObject("Window");
		ui.window.transform.SetParent(uiObject.transform, false);
		Transform window = ui.window.transform;
		ui.startButton = Child<Image>("StartButton", uiObject.transform).gameObject;
		ui.numNewItemsText = Child<Text>("NumNewItems", uiObject.transform);
		ui.coinsText = Child<Text>("Coins", window);
		ui.listParent = Child<Image>("List", window).transform;
		ui.entryPrefab = EntryPrefab();
		ui.titleText = Child<Text>("Title", window);
		ui.descriptionText = Child<Text>("Description", window);
		ui.screenshotImage = Child<Image>("Screenshot", window);
		ui.offerTimer = Child<Image>("OfferTimer", window).gameObject;
		ui.offerTimeText = Child<Text>("Time", ui.offerTimer.transform);
		ui.buttonMoney = BuyButton(window, false);
		ui.buttonCoins = BuyButton(window, true);
		uiObject.SetActive(true);

		GameObject counterObject = Inactive("CoinCounter");
		counter = counterObject.AddComponent<CoinCounter>();
		coinSound = counterObject.AddComponent<AudioSource>();
		counter.coinAddedSound = coinSound;
		counter.cointCountText = Child<Text>("Count", counterObject.transform);
		counter.sizeAnimation = counter.cointCountText.gameObject.AddComponent<UIScaleAnimation>();
		counter.startScale = new Vector3(1.5f, 1.5f, 1f);
		// One frame lets the new components start before any test step.
		Run(1f / 60f);
	}

	// The store button of the selection screen: the store shows and the coin counter opens.
	void OpenStore()
	{
		IngameStoreUI.Show();
		counter.Open(false);
		// Half a second of frames passes before the caller asserts on the open screen.
		Run(0.5f);
	}

	IngameStoreButton BuyButton(Transform window, bool coinButton)
	{
		Image image = Child<Image>(coinButton ? "BuyCoins" : "BuyMoney", window);
		IngameStoreButton b = image.gameObject.AddComponent<IngameStoreButton>();
		b.coinButton = coinButton;
		b.button = image.gameObject.AddComponent<Button>();
		b.text = Child<Text>("Label", image.transform);
		// Both buttons route to OnBuyClicked, and coinButton tells which one was pressed.
		b.button.onClick.AddListener(() => ui.OnBuyClicked(b));
		return b;
	}

	/// <summary>
	/// Builds one entry template and registers it as the "StoreEntry" resource as well as returning
	/// it for entryPrefab.
	/// </summary>
	static IngameStoreEntry EntryPrefab()
	{
		GameObject go = new GameObject("StoreEntry");
		IngameStoreEntry entry = go.AddComponent<IngameStoreEntry>();
		entry.picture = go.AddComponent<Image>();
		entry.button = go.AddComponent<Button>();
		entry.button.targetGraphic = entry.picture;
		entry.description = Child<Text>("Name", go.transform);
		entry.timer = Child<Image>("Timer", go.transform).gameObject;
		entry.bought = Child<Image>("Bought", go.transform).gameObject;
		entry.spriteNormal = new Sprite();
		entry.spriteHighlight = new Sprite();
		entry.button.onClick.AddListener(entry.OnClick);
		Resources.Register("StoreEntry", go);
		return entry;
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		// The false argument keeps the child's local position and scale instead of its world ones.
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	IngameStoreEntry[] Entries()
	{
		// The true argument includes inactive entries, so hidden ones are still counted.
		return ui.listParent.GetComponentsInChildren<IngameStoreEntry>(true);
	}

	IngameStoreEntry Entry(string title)
	{
		// Single throws unless exactly one entry has this title.
		return Entries().Single(e => e.description.text == title);
	}

	static void Click(Button button)
	{
		// Invokes the listeners directly, outside any frame, unlike Tap.
		button.onClick.Invoke();
	}

	// Taps a button during a frame, before the other scripts' Update, as the event system does.
	class Tap : MonoBehaviour
	{
		public Button button;

		void Update()
		{
			if (button != null)
			{
				button.onClick.Invoke();
				// Cleared so the queued click fires only once.
				button = null;
			}
		}
	}
}
