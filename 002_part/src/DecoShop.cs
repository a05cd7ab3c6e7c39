/*
 * Builds the decoration shop window from the DecoShopCategory components under categoriesParent.
 * It spawns one category UI row per category and tracks which rows sit inside the scroll view.
 * InitDecoShop must run first: it subscribes to the static buy and item-click events, fills both
 * read-only lists and force-closes the window. Opening the window caches the scroll view's world
 * bounds, scrolls to the top, pushes the current coin balance to every row and recomputes row
 * visibility, which each scroll then refreshes. Tutorial steps are completed or switched on a
 * purchase, on a click on an owned inactive item, on opening and on a non-forced close.
 */
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

public class DecoShop : UIWindow
{
    [SerializeField]
    GameObject blocker;
    [SerializeField]
    TutorialStep tutorial;
    [SerializeField]
    DecoShopCategoryUI categoryUiPrefab;

    [SerializeField]
    ScrollRect categoriesScrollRect;
    [SerializeField]
    RectTransform categoriesScrollRectTransform;
    [SerializeField]
    RectTransform categoriesContent;

    [SerializeField]
    GameObject categoriesParent;
    [SerializeField]
    TutorialStep decoShopTutorialStep;
    [SerializeField]
    TutorialStep resetToDefaultTutorialStep;
    [SerializeField]
    TutorialStep onReturnTutorial;

    /// <summary>
    /// Reused buffers for GetWorldCorners, which fills the corners in the order bottom-left,
    /// top-left, top-right, bottom-right, so indices 0 and 2 span the rectangle's diagonal.
    /// </summary>
    Vector3[] categoryItemCorners = new Vector3[4];
    Vector3[] categoriesContainerCorners = new Vector3[4];
    /// <summary>
    /// World-space box of the categories viewport, set only in OnOpened, so row visibility is
    /// tested against the layout as it was when the window opened.
    /// </summary>
    Bounds categoriesContainerBounds = new Bounds();

    public ReadOnlyCollection<DecoShopCategory> DecoShopCategories { get; private set; }
    public ReadOnlyCollection<DecoShopCategoryUI> DecoShopCategoriesUI { get; private set; }

    public void InitDecoShop()
    {
        DecoShopCategory.OnItemBoughtCallback += OnItemBought;
        DecoShopCategoryUI.OnItemClicked += OnItemResetToDefault;

        // Passing true also collects inactive children, so disabled categories still get a row;
        // rows are created in hierarchy order.
        DecoShopCategories = new ReadOnlyCollection<DecoShopCategory>(categoriesParent.GetComponentsInChildren<DecoShopCategory>(true));

        for (int i = 0; i < DecoShopCategories.Count; i++)
        {
            // Passing false keeps the prefab's local layout values instead of its world position
            // when it is parented under the content rect.
            var newCategoryUI = Instantiate(categoryUiPrefab, categoriesContent, false);
            newCategoryUI.Initialize(DecoShopCategories[i]);
        }

        // Collected again from the content rect rather than during the loop, so the list also
        // holds any DecoShopCategoryUI that was already placed there.
        DecoShopCategoriesUI = new ReadOnlyCollection<DecoShopCategoryUI>(categoriesContent.GetComponentsInChildren<DecoShopCategoryUI>(true));

        // A forced close skips the switch to onReturnTutorial, so initialization leaves the active
        // tutorial unchanged.
        Close(true);

        categoriesScrollRect.onValueChanged.AddListener(OnCategoriesListMoved);
    }

    void OnItemBought(DecoShopItem item)
    {
        if (tutorial.IsOpen)
        {
            tutorial.SetCompleted();
        }
    }

    void OnItemResetToDefault(DecoShopItemUI item)
    {
        // Reads the clicked item's state as it is when the click event is raised, which happens
        // before the category calls SetDecoration on it.
        if(resetToDefaultTutorialStep.IsOpen && !item.DecorationItem.DecoIsDefault && item.DecorationItem.DecoIsActive)
        {
            resetToDefaultTutorialStep.SetCompleted();
        }
    }

    void OnCategoriesListMoved(Vector2 unused)
    {
        UpdateCategoriesVisibility();
    }

    void UpdateCategoriesVisibility()
    {
        for (int i = 0; i < DecoShopCategoriesUI.Count; i++)
        {
            var currenCategoryUi = DecoShopCategoriesUI[i];
            currenCategoryUi.MyRectTransform.GetWorldCorners(categoryItemCorners);

            // A row counts as visible when its centre, the midpoint of corners 0 and 2, lies
            // inside the viewport box. For example, corners (0,0) and (200,100) give the centre
            // (100,50), so a row that is half clipped can count either way.
            if (categoriesContainerBounds.Contains((categoryItemCorners[0] + categoryItemCorners[2]) / 2))
            {
                currenCategoryUi.BecameVisible();
            }
            else
            {
                currenCategoryUi.BecameInvisible();
            }
        }
    }

    public bool resetAllItems = false;
    /// <summary>
    /// Editor-only hook: ticking resetAllItems in the Inspector clears the flag so it runs once. It
    /// then deletes all PlayerPrefs, including the Settings toggles, zeroes the coins and rewrites
    /// every category's saved item state to its defaults.
    /// </summary>
    void OnValidate()
    {
        if (resetAllItems)
        {
            resetAllItems = false;
            PlayerPrefs.DeleteAll();
            if (Store.IngameStore.initialized)
            {
                // Adding the negative of the balance leaves zero, for example 350 + (-350).
                Store.IngameStore.AddCoins(-Store.IngameStore.coins);
            }

            foreach (var decoCategory in DecoShopCategories)
            {
                decoCategory.ResetItems();
            }
        }
    }

    protected override void OnOpened()
    {
        base.OnOpened();
        // The viewport bounds are captured after base.OnOpened, and nothing else refreshes them
        // while the window stays open.
        categoriesScrollRectTransform.GetWorldCorners(categoriesContainerCorners);
        categoriesContainerBounds.SetMinMax(categoriesContainerCorners[0], categoriesContainerCorners[2]);
        // 1 is the top of a vertical ScrollRect. This is set after the bounds are captured,
        // because changing it can raise onValueChanged and start a visibility pass.
        categoriesScrollRect.verticalNormalizedPosition = 1;
        if (Store.IngameStore.initialized)
        {
            // Pushes the balance on open, because OnCoinCountUpdate ignores coinsChanged while
            // IsOpen is false.
            OnCoinCountUpdate(Store.IngameStore.coins);
        }

        UpdateCategoriesVisibility();
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        // Resets the scroll so that the next opening starts at the first category.
        categoriesScrollRect.verticalNormalizedPosition = 1;
    }

    public override void Open(bool forced = false)
    {
        base.Open(forced);
        blocker.SetActive(true);

        if(decoShopTutorialStep.IsOpen)
        {
            decoShopTutorialStep.SetCompleted();
        }

        // After the shop-entry step is completed, the purchase tutorial is made current.
        TutorialManager.SetTutorial(tutorial);
    }

    public override void Close(bool forced = false)
    {
        // Only a user-driven close returns to onReturnTutorial; the forced close in InitDecoShop
        // does not.
        if (!forced)
        {
            TutorialManager.SetTutorial(onReturnTutorial);
        }
        blocker.SetActive(false);
        base.Close(forced);
    }

    void Start()
    {
        // Subscribes only if the store is already initialized when Start runs; OnOpened still
        // reads the balance directly on each opening.
        if (Store.IngameStore.initialized)
        {
            Store.IngameStore.coinsChanged += OnCoinCountUpdate;
        }
    }

    void OnDestroy()
    {
        // The static events keep this instance as a target until the handlers are removed here.
        categoriesScrollRect.onValueChanged.RemoveListener(OnCategoriesListMoved);
        if (Store.IngameStore.initialized)
        {
            Store.IngameStore.coinsChanged -= OnCoinCountUpdate;
        }
        DecoShopCategory.OnItemBoughtCallback -= OnItemBought;
        DecoShopCategoryUI.OnItemClicked -= OnItemResetToDefault;
    }

    void OnCoinCountUpdate(int newCoinCount)
    {
        if (IsOpen)
        {
            foreach (var shopCategoryUi in DecoShopCategoriesUI)
            {
                shopCategoryUi.UpdateCoinCount(newCoinCount);
            }
        }
    }

    public void OnTestAddCoinsClicked()
    {
        // Adds 100 coins through the store, which then raises coinsChanged for the shop.
        Store.IngameStore.AddCoins(100);
    }
}
