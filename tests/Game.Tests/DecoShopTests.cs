/*
 * Builds the selection screen's decoration shop by hand. It has two categories, Fence and Roof,
 * each with three items costing 0, 50 and 100 coins, plus the popup, the row and button prefabs
 * and the tutorial steps. The shop is then driven through clicks, popup OK and Cancel, coin
 * changes and scrolling, checking which item is equipped, what was paid, what PlayerPrefs keeps
 * and which buttons animate. Private fields are set by name. The shown and renderers dictionaries
 * keep each item's scene object and each category's renderer, so AssertEquipped can check every
 * side of an equip. A second part follows coins of the coin mini game to the counter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DecoShopTests : EngineTest
{
	/// <summary>
	/// Item ids within a category. An item's key is its category plus id, as in FenceC, which names
	/// its scene object and its material and starts its PlayerPrefs entry, FenceCbought.
	/// </summary>
	static readonly string[] ids = { "A", "B", "C" };
	DecoShop shop;
	SelectionScreenLogic screen;
	MessagePopup popup;
	TutorialStep shopTutorial;
	/// <summary>
	/// Per item key, the scene object its SceneDecoration shows.
	/// </summary>
	readonly Dictionary<string, GameObject> shown = new Dictionary<string, GameObject>();
	/// <summary>
	/// Per category, the renderer whose first material an equip replaces.
	/// </summary>
	readonly Dictionary<string, Renderer> renderers = new Dictionary<string, Renderer>();

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height)
	{
		RectTransform rect = Child<RectTransform>(name, parent);
		rect.sizeDelta = new Vector2(width, height);
		rect.localPosition = new Vector3(x, y, 0);
		return rect;
	}

	static T Prefab<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		Resources.Register("prefabs/" + name, go);
		go.AddComponent<RectTransform>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The store starts with no IAP items and runs for one 0.02 s step before the coins are added.
	/// </summary>
	static void Store(int coins)
	{
		GameObject store = Inactive("IngameStore");
		store.AddComponent<IngameStore>().items = new IapItem[0];
		store.SetActive(true);
		Run(0.02f);
		IngameStore.AddCoins(coins);
	}

	/// <summary>The selection screen's shop as the scene holds it: the stable's two decoration categories
	/// (a default and two priced items each, named by their ids), the shop window with its row and
	/// button prefabs, the message popup and the tutorial steps; built as the screen's Start does.</summary>
	void BuildShop(int coins, params string[] defaults)
	{
		Store(coins);
		new GameObject("Loca").AddComponent<LocaManager>();
		GameObject stable = Inactive("Stable");
		foreach (string category in new[] { "Fence", "Roof" })
		{
			DecoShopCategory decoCategory = Child<DecoShopCategory>(category, stable.transform);
			decoCategory.onDecoShopItemBoughtSound = decoCategory.gameObject.AddComponent<AudioSource>();
			renderers[category] = new GameObject(category + "Mesh").AddComponent<MeshRenderer>();
			for (int i = 0; i < 3; i++)
			{
				string key = category + ids[i];
				DecoShopItem item = Child<DecoShopItem>(ids[i], decoCategory.transform);
				// With no defaults given, item A of each category is the default. Otherwise an
				// item is a default when its key is listed, so a category may end up with none or
				// several.
				Set(item, "isDefault", defaults.Length == 0 ? i == 0 : defaults.Contains(key));
				// Costs are 0, 50 and 100 for A, B and C.
				Set(item, "coinCost", 50 * i);
				shown[key] = new GameObject(key + "Object");
				// Equipping an item shows its own object and puts the material named after its key
				// on the category's renderer.
				Set(item.gameObject.AddComponent<SceneDecoration>(), "targetSceneObject", shown[key]);
				MaterialDecorationItem.MaterialDecoration swap = new MaterialDecorationItem.MaterialDecoration();
				Set(swap, "rendererTarget", renderers[category]);
				Set(swap, "materials", new[] { new Material(key) });
				Set(item.gameObject.AddComponent<MaterialDecorationItem>(), "materialDecorations", new[] { swap });
			}
		}
		stable.SetActive(true);

		GameObject popups = Inactive("Popups");
		popups.AddComponent<PopupManager>();
		popup = Child<MessagePopup>("MessagePopup", popups.transform);
		popup.popupIdentifier = "MessagePopup";
		popup.headerText = Child<Text>("Header", popup.transform);
		popup.messageText = Child<Text>("Message", popup.transform);
		popup.buttonOk = Child<Button>("Ok", popup.transform);
		popup.buttonCancel = Child<Button>("Cancel", popup.transform);
		popup.buttonOkText = Child<Text>("Text", popup.buttonOk.transform);
		popup.buttonCancelText = Child<Text>("Text", popup.buttonCancel.transform);
		// OK and Cancel are bound through onClick, so the popup can be answered by invoking the
		// buttons.
		popup.buttonOk.onClick.AddListener(popup.OkClicked);
		popup.buttonCancel.onClick.AddListener(popup.CancelClicked);
		popup.gameObject.SetActive(false);
		popups.SetActive(true);

		DecoShopItemUI button = Prefab<DecoShopItemUI>("DecoItemButton");
		GameObject price = Child<RectTransform>("Price", button.transform).gameObject;
		// The affordability check's 0.95 s and 1.05 s steps fall either side of this one-second
		// delay.
		Set(button, "animationStopDelay", 1f);
		Set(button, "rectTransform", button.transform);
		Set(button, "coinCostObject", price);
		Set(button, "coinCostText", Child<Text>("Cost", price.transform));
		Set(button, "decoDebugName", Child<Text>("Name", button.transform));
		Set(button, "decoItemImage", Child<Image>("Picture", button.transform));
		Set(button, "isActiveImage", Child<Image>("Active", button.transform));
		Set(button, "isDisabledImage", Child<Image>("Disabled", button.transform));
		Set(button, "myAnimator", button.gameObject.AddComponent<Animator>());
		Set(button, "myCanvasGroup", button.gameObject.AddComponent<CanvasGroup>());
		button.gameObject.AddComponent<Button>().onClick.AddListener(button.OnItemClicked);

		DecoShopCategoryUI row = Prefab<DecoShopCategoryUI>("DecoCategoryRow");
		((RectTransform)row.transform).sizeDelta = new Vector2(400, 120);
		RectTransform items = Rect("Items", row.transform, 0, 0, 300, 100);
		ScrollRect itemsScroll = items.gameObject.AddComponent<ScrollRect>();
		// The items view is 300 wide over content 600 wide.
		itemsScroll.content = Rect("Content", items, 0, 0, 600, 100);
		Set(row, "decoShopItemUiPrefab", button);
		Set(row, "myRectTransform", row.transform);
		Set(row, "itemsScrollRect", itemsScroll);
		Set(row, "itemsScrollRectTransform", items);
		Set(row, "itemsHorizontalLayoutRect", itemsScroll.content);

		GameObject shopObject = Inactive("DecoShop");
		shopObject.AddComponent<RectTransform>();
		shop = shopObject.AddComponent<DecoShop>();
		RectTransform view = Rect("Categories", shop.transform, 0, 0, 400, 200);
		ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
		// The categories view is 400 x 200 at the origin over content 400 x 400.
		scroll.content = Rect("Content", view, 0, -100, 400, 400);
		shopTutorial = Inactive("DecoShopTutorial").AddComponent<TutorialStep>();
		Set(shop, "blocker", new GameObject("Blocker"));
		Set(shop, "tutorial", shopTutorial);
		Set(shop, "categoryUiPrefab", row);
		Set(shop, "categoriesScrollRect", scroll);
		Set(shop, "categoriesScrollRectTransform", view);
		Set(shop, "categoriesContent", scroll.content);
		Set(shop, "categoriesParent", stable);
		foreach (string step in new[] { "decoShopTutorialStep", "resetToDefaultTutorialStep", "onReturnTutorial" })
		{
			Set(shop, step, Inactive(step).AddComponent<TutorialStep>());
		}
		shopObject.SetActive(true);

		screen = Inactive("SelectionScreen").AddComponent<SelectionScreenLogic>();
		screen.decorationShopWindow = shop;
		screen.shopButton = new GameObject("ShopButton").AddComponent<UIWindow>();
		// Closed before InitDecoShop, so the shop starts closed.
		shop.Close(true);
		shop.InitDecoShop();
		// As the layout groups place them: the second row lies below the view, each row's third
		// button right of its view.
		for (int i = 0; i < 2; i++)
		{
			// Rows sit at y 140 and -20, and buttons at x -100, 50 and 200 within their row.
			shop.DecoShopCategoriesUI[i].transform.localPosition = new Vector3(0, 140 - 160 * i, 0);
			for (int j = 0; j < 3; j++)
			{
				Buttons(i)[j].transform.localPosition = new Vector3(-100 + 150 * j, 0, 0);
			}
		}
		// One step lets the built shop run before anything is clicked.
		Run(0.02f);
	}

	DecoShopItemUI[] Buttons(int row)
	{
		// Passing true includes inactive buttons, so all three come back in hierarchy order A, B,
		// C.
		return shop.DecoShopCategoriesUI[row].GetComponentsInChildren<DecoShopItemUI>(true);
	}

	void OpenShop()
	{
		// Opens the shop and runs 0.3 s before anything is clicked.
		screen.OnDecorationShopClicked();
		Run(0.3f);
	}

	static void Click(DecoShopItemUI button)
	{
		button.GetComponent<Button>().onClick.Invoke();
	}

	static bool Animated(DecoShopItemUI button)
	{
		// A button counts as animated while its Animator's run bool is set.
		return button.GetComponent<Animator>().GetBool(Animator.StringToHash("run"));
	}

	void AssertEquipped(string category, string id)
	{
		// Checks every side of an equip: only id is active among the category's items, only its
		// scene object is shown, and the renderer carries the material named category plus id.
		DecoShopCategory decoCategory = shop.DecoShopCategories.First(c => c.name == category);
		Assert.Equal(ids.Select(i => i == id), decoCategory.DecorationItems.Select(i => i.DecoIsActive));
		Assert.Equal(ids.Select(i => i == id), ids.Select(i => shown[category + i].activeSelf));
		Assert.Equal(category + id, renderers[category].sharedMaterials[0].name);
	}

	[Fact]
	public void InitDecoShopBuildsARowPerCategoryAndAButtonPerItemWithTheDefaultsEquipped()
	{
		BuildShop(100);

		Assert.False(shop.IsOpen);
		Assert.Equal(new[] { "Fence", "Roof" }, shop.DecoShopCategoriesUI.Select(r => r.DecorationCategory.name));
		Assert.Equal(shop.DecoShopCategories[1].DecorationItems, Buttons(1).Select(b => b.DecorationItem));
		AssertEquipped("Fence", "A");
		AssertEquipped("Roof", "A");
	}

	[Fact]
	public void BuyingAnAffordableItemAsksAndOnOkSavesEquipsAndPaysForIt()
	{
		// 120 coins pay for C at 100 and leave 20. The purchase is stored as FenceCbought = 1, the
		// bought sound plays once, and the tutorial that opened with the shop is completed.
		BuildShop(120);
		OpenShop();
		Assert.True(shopTutorial.IsOpen);

		Click(Buttons(0)[2]);
		Assert.True(popup.IsOpen);
		Assert.Equal("Do you want to buy this decoration?", popup.messageText.text);
		popup.buttonOk.onClick.Invoke();

		Assert.Equal(1, PlayerPrefs.GetInt("FenceCbought"));
		AssertEquipped("Fence", "C");
		Assert.Equal(20, IngameStore.coins);
		Assert.Equal(1, shop.DecoShopCategories[0].onDecoShopItemBoughtSound.OneShotCount);
		Assert.True(shopTutorial.IsCompleted);
	}

	[Fact]
	public void TooFewCoinsShowAnErrorAndCancellingTheConfirmationChangesNothing()
	{
		BuildShop(40);
		OpenShop();
		// 40 coins cannot pay B's 50, so an error popup without Cancel appears. With 60 more coins
		// the same click asks to confirm. Cancel there leaves B unbought, A equipped, the 100
		// coins kept and no sound played.
		Click(Buttons(0)[1]);
		Assert.Equal("Error", popup.headerText.text);
		Assert.Equal("You do not have enough coins for this decoration.", popup.messageText.text);
		Assert.False(popup.buttonCancel.gameObject.activeSelf);
		popup.buttonOk.onClick.Invoke();

		IngameStore.AddCoins(60);
		Click(Buttons(0)[1]);
		Assert.True(popup.buttonCancel.gameObject.activeSelf);
		popup.buttonCancel.onClick.Invoke();

		Assert.False(popup.IsOpen);
		Assert.False(Buttons(0)[1].DecorationItem.DecoIsBought);
		AssertEquipped("Fence", "A");
		Assert.Equal(100, IngameStore.coins);
		Assert.Equal(0, shop.DecoShopCategories[0].onDecoShopItemBoughtSound.OneShotCount);
	}

	[Fact]
	public void ClickingABoughtOrDefaultItemEquipsItAloneAndTheActiveOneOrSwitchingTheDefaultOffDoesNothing()
	{
		// Marking FenceB as bought before the shop is built lets it be equipped with no coins.
		PlayerPrefs.SetInt("FenceBbought", 1);
		BuildShop(0);
		OpenShop();

		Click(Buttons(0)[1]);
		AssertEquipped("Fence", "B");
		Assert.Equal(new[] { false, true, false }, Buttons(0).Select(b => b.GetComponentsInChildren<Image>().First(i => i.name == "Active").enabled));
		// The material is replaced and the already active B is clicked again; Other stays, so a
		// click on the active item applies nothing.
		renderers["Fence"].sharedMaterials = new[] { new Material("Other") };
		Click(Buttons(0)[1]);
		Assert.Equal("Other", renderers["Fence"].sharedMaterials[0].name);
		Click(Buttons(0)[0]);
		AssertEquipped("Fence", "A");
		// Switching the default off is ignored: A stays equipped.
		shop.DecoShopCategories[0].SetDecoration(shop.DecoShopCategories[0].DefaultDecorationItem, false);
		AssertEquipped("Fence", "A");
		AssertEquipped("Roof", "A");
	}

	[Fact]
	public void CoinChangesWhileOpenFadeUnaffordableItemsAndAnimateNewlyAffordableOnesUntilSeenForTheirDelay()
	{
		BuildShop(40);
		OpenShop();
		// With 40 coins only A, at cost 0, is affordable, and the others are faded to half alpha.
		Assert.Equal(new[] { 1f, 0.5f, 0.5f }, Buttons(0).Select(b => b.GetComponent<CanvasGroup>().alpha));

		// 20 more coins make B affordable in both rows, which starts its animation.
		IngameStore.AddCoins(20);
		Assert.Equal(new[] { 1f, 1f, 0.5f }, Buttons(0).Select(b => b.GetComponent<CanvasGroup>().alpha));
		Assert.True(Animated(Buttons(0)[1]) && Animated(Buttons(1)[1]));
		ScrollRect items = Buttons(0)[0].GetComponentInParent<ScrollRect>();
		// Row 0's B is still animated 0.9 s after the first two scrolls and 0.95 s after the next.
		// It stops 1.05 s after that scroll, just past the 1 s animationStopDelay.
		Run(0.3f);
		items.horizontalNormalizedPosition = 0.9f;
		items.horizontalNormalizedPosition = 0;
		Run(0.9f);
		Assert.True(Animated(Buttons(0)[1]));
		items.horizontalNormalizedPosition = 1;
		Run(0.95f);
		Assert.True(Animated(Buttons(0)[1]));
		Run(0.1f);
		Assert.False(Animated(Buttons(0)[1]));

		// Row 1's B is still animated about 2.25 s after the coins arrived, while its row lies
		// below the view. It stops 1.05 s after the view is scrolled down.
		Assert.True(Animated(Buttons(1)[1]));
		shop.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 0;
		Run(1.05f);
		Assert.False(Animated(Buttons(1)[1]));
	}

	[Fact]
	public void BoughtActiveAndLockedStateSurvivesARestartUntilResetItemsWritesTheDefaultsBack()
	{
		// Buying Roof C with 120 coins is saved. After Restart and a rebuild with no coins, Roof C
		// is equipped and bought while Fence keeps its default.
		BuildShop(120);
		OpenShop();
		Click(Buttons(1)[2]);
		popup.buttonOk.onClick.Invoke();

		Restart();
		BuildShop(0);
		AssertEquipped("Roof", "C");
		AssertEquipped("Fence", "A");
		Assert.True(Buttons(1)[2].DecorationItem.DecoIsBought);
		Assert.Equal(new[] { false, true, true }, Buttons(1).Select(b => b.DecorationItem.DecoIsLocked));

		// ResetItems writes the defaults back, so the next build equips Roof A again and C is no
		// longer bought.
		shop.DecoShopCategories[1].ResetItems();
		Restart();
		BuildShop(0);
		AssertEquipped("Roof", "A");
		Assert.False(Buttons(1)[2].DecorationItem.DecoIsBought);
	}

	/// <summary>
	/// RoofA alone leaves Fence without a default: one error is logged and no Fence item is active,
	/// which the empty id expresses. With both FenceA and FenceB as defaults, the other error is
	/// logged and B ends up active.
	/// </summary>
	[Theory]
	[InlineData("RoofA", "Category: Fence does not have a default decoration!", "")]
	[InlineData("FenceA FenceB RoofA", "Category: Fence has multiple default decoration!", "B")]
	public void ACategoryWithoutExactlyOneDefaultIsLogged(string defaults, string error, string equipped)
	{
		List<string> errors = new List<string>();
		// Only messages logged as errors are collected, so the build must log exactly one.
		Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
		BuildShop(0, defaults.Split(' '));

		Assert.Equal(new[] { error }, errors);
		// With equipped empty every comparison is false, so no Fence item may be active.
		Assert.Equal(ids.Select(i => i == equipped), shop.DecoShopCategories[0].DecorationItems.Select(i => i.DecoIsActive));
		AssertEquipped("Roof", "A");
	}

	/// <summary>The coin mini game with its coin prefab, a 400 x 200 spawn area and the counter the coins fly to.</summary>
	static CoinMiniGame BuildCoinGame()
	{
		Store(0);
		AnimatedCoin coin = Prefab<AnimatedCoin>("Coin");
		coin.animationTarget = (RectTransform)coin.transform;
		coin.animationTarget.anchorMin = coin.animationTarget.anchorMax = Vector2.zero;
		coin.coinAnimator = coin.gameObject.AddComponent<Animator>();
		coin.canvasGroup = coin.gameObject.AddComponent<CanvasGroup>();
		coin.coinImage = Child<Image>("Image", coin.transform);
		// The coin's image starts hidden, and a spawned coin shows it once it appears.
		coin.coinImage.gameObject.SetActive(false);
		coin.graphicObjects = new[] { coin.coinImage.gameObject };
		coin.fadeThreshold = 0.8f;
		CoinMiniGame game = new GameObject("CoinMiniGame").AddComponent<CoinMiniGame>();
		game.coinPrefab = coin;
		game.spawnArea = Rect("SpawnArea", null, 0, 0, 400, 200);
		CoinCounter counter = Rect("Counter", null, 500, 300, 50, 50).gameObject.AddComponent<CoinCounter>();
		counter.cointCountText = Child<Text>("Count", counter.transform);
		counter.coinAddedSound = counter.gameObject.AddComponent<AudioSource>();
		counter.sizeAnimation = counter.gameObject.AddComponent<UIScaleAnimation>();
		counter.Open(true);
		game.collectionCoins = (RectTransform)counter.transform;
		game.coinCollectSound = game.gameObject.AddComponent<AudioSource>();
		// Coins spawn 0.2 s apart, automatic collection waits 0.1 s between coins, and a coin
		// takes 0.5 s to fly to the counter at (500, 300).
		game.coinCollectAnimationDuration = 0.5f;
		game.delayBetweenAutomaticCoinCollection = 0.1f;
		game.delayBetweenCoinSpawns = 0.2f;
		return game;
	}

	[Fact]
	public void SpawnedCoinsAppearOneAfterAnotherInTheAreaAndATappedCoinFliesToTheCounterAndPaysOne()
	{
		CoinMiniGame game = BuildCoinGame();
		game.SpawnCoins(3);
		AnimatedCoin[] coins = game.spawnArea.GetComponentsInChildren<AnimatedCoin>();

		Assert.Equal(3, coins.Length);
		// All three lie within the 400 x 200 area centred on the origin: x within ±200 and y
		// within ±100.
		Assert.All(coins, c => Assert.True(Mathf.Abs(c.transform.position.x) <= 200 && Mathf.Abs(c.transform.position.y) <= 100));
		// Only the first image shows at once. The second shows by 0.22 s and the third by 0.42 s,
		// each one spawn delay after the one before.
		Assert.Equal(new[] { true, false, false }, coins.Select(c => c.coinImage.gameObject.activeSelf));
		Run(0.22f);
		Assert.Equal(new[] { true, true, false }, coins.Select(c => c.coinImage.gameObject.activeSelf));
		Run(0.2f);
		Assert.True(coins[2].coinImage.gameObject.activeSelf);

		// The tapped coin is paid only after its 0.5 s flight: nothing at 0.3 s, one coin at 0.6
		// s. By then the counter text and the collect sound have updated, and the coin has left
		// the area while the other two remain.
		coins[1].PointerEnteredCoin();
		Run(0.3f);
		Assert.NotEqual(coins[0].transform.position, coins[1].transform.position);
		Assert.Equal(0, IngameStore.coins);
		Run(0.3f);
		Assert.Equal(1, IngameStore.coins);
		Assert.Equal("1", game.collectionCoins.GetComponentInChildren<Text>().text);
		Assert.Equal(1, game.coinCollectSound.OneShotCount);
		Assert.Equal(coins.Where((c, i) => i != 1), game.spawnArea.GetComponentsInChildren<AnimatedCoin>());
	}

	[Fact]
	public void SpawningAgainSendsTheCoinsLeftToTheCounterAndDestroyingTheGameCreditsTheRest()
	{
		CoinMiniGame game = BuildCoinGame();
		// Spawning again sends the two coins still in the area to the counter. A second later both
		// are paid and only the new coin remains.
		game.SpawnCoins(2);
		Run(0.3f);
		game.SpawnCoins(1);
		Run(1f);
		Assert.Equal(2, IngameStore.coins);
		Assert.Single(game.spawnArea.GetComponentsInChildren<AnimatedCoin>());

		// Destroying the game pays the remaining coin within one 0.02 s step and empties the area.
		Object.Destroy(game.gameObject);
		Run(0.02f);
		Assert.Equal(3, IngameStore.coins);
		Assert.Empty(game.spawnArea.GetComponentsInChildren<AnimatedCoin>());
	}
}
