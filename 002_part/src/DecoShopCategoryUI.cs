/*
 * Draws one category as a horizontal scroll list of item buttons and routes clicks to its
 * DecoShopCategory. Initialize must be called once with the category: it spawns one button per
 * item in item order, subscribes to the static set event and listens to its own scroll. Item
 * visibility is computed only while the parent shop marks this row visible, using the same
 * centre-in-viewport test the shop uses. Clicking an owned or default item that is inactive
 * activates it; clicking an unowned item starts a purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DecoShopCategoryUI : MonoBehaviour
{
    public delegate void CategoryItemClickedCallback(DecoShopItemUI item);

    [SerializeField]
    DecoShopItemUI decoShopItemUiPrefab;
    [SerializeField]
    RectTransform myRectTransform;

    [SerializeField]
    ScrollRect itemsScrollRect;
    [SerializeField]
    RectTransform itemsScrollRectTransform;
    [SerializeField]
    RectTransform itemsHorizontalLayoutRect;

    DecoShopItemUI[] decoItemsButtons;
    float beginScrollPosition;

    public DecoShopCategory DecorationCategory { get; private set;}
    public RectTransform MyRectTransform
    {
        get
        {
            return myRectTransform;
        }
    }

    /// <summary>
    /// Starts false, so no item visibility is computed until the shop calls BecameVisible.
    /// </summary>
    bool isVisible;

    Vector3[] itemsContainerCorners = new Vector3[4];
    Vector3[] decoItemCorners = new Vector3[4];
    Bounds itemsContainerBounds = new Bounds();

    public void Initialize(DecoShopCategory decoCategory)
    {
        // The event is static, so every row receives set events from every category;
        // RefreshButtonVisualization filters them.
        DecoShopCategory.OnItemSetCallback += RefreshButtonVisualization;
        DecorationCategory = decoCategory;
        // decoItemsButtons[i] always corresponds to DecorationItems[i].
        decoItemsButtons = new DecoShopItemUI[DecorationCategory.DecorationItems.Count];

        for (int i = 0; i < DecorationCategory.DecorationItems.Count; i++)
        {
            var item = DecorationCategory.DecorationItems[i];
            var newDecoItemUi = Instantiate(decoShopItemUiPrefab, itemsHorizontalLayoutRect, false);
            newDecoItemUi.Initialize(item, OnDecoShopItemClicked);
            decoItemsButtons[i] = newDecoItemUi;
        }

        // On a freshly spawned row isVisible is still false, so this pass does nothing until the
        // shop reports the row visible.
        UpdateListVisibility();

        itemsScrollRect.onValueChanged.AddListener(OnItemsListMoved);
    }

    public static event CategoryItemClickedCallback OnItemClicked;

    public void BecameVisible()
    {
        isVisible = true;
        UpdateListVisibility();
    }

    public void BecameInvisible()
    {
        // Items keep their last visibility state; they are not told to hide.
        isVisible = false;
    }

    void OnDestroy()
    {
        itemsScrollRect.onValueChanged.RemoveListener(OnItemsListMoved);
        DecoShopCategory.OnItemSetCallback -= RefreshButtonVisualization;
    }

    void OnItemsListMoved(Vector2 unused)
    {
        UpdateListVisibility();
    }

    public void UpdateCoinCount(int newCoinCount)
    {
        for (int i = 0; i < decoItemsButtons.Length; i++)
        {
            decoItemsButtons[i].OnCoinCountChanged(newCoinCount);
        }

        // Visibility is recomputed after the buttons have updated for the new balance.
        UpdateListVisibility();
    }

    void RefreshButtonVisualization(DecoShopItem item)
    {
        // Ignores items from other categories, but refreshes all of its own buttons, because
        // activating one item switches the others off.
        if(DecorationCategory.DecorationItems.Contains(item))
        {
            for (int i = 0; i < decoItemsButtons.Length; i++)
            {
                decoItemsButtons[i].UpdateVisualStatus();
            }
        }
    }

    void UpdateListVisibility()
    {
        if (isVisible)
        {
            itemsScrollRectTransform.GetWorldCorners(itemsContainerCorners);
            // Unlike the shop, which caches its bounds on open, the item viewport is measured
            // again on every pass.
            itemsContainerBounds.SetMinMax(itemsContainerCorners[0], itemsContainerCorners[2]);
            for (int i = 0; i < decoItemsButtons.Length; i++)
            {
                var currenDecoItemUi = decoItemsButtons[i];
                currenDecoItemUi.MyRectTransform.GetWorldCorners(decoItemCorners);

                // An item is visible when the midpoint of its corners 0 and 2 lies in the
                // viewport. For example, corners (300,0) and (400,80) give (350,40).
                if (itemsContainerBounds.Contains((decoItemCorners[0] + decoItemCorners[2]) / 2))
                {
                    currenDecoItemUi.BecameVisible();
                }
                else
                {
                    currenDecoItemUi.BecameInvisible();
                }
            }
        }
    }

    public void ResetItems()
    {
        for (int i = 0; i < decoItemsButtons.Length; i++)
        {
            decoItemsButtons[i].DecorationItem.ResetItem();
        }
    }

    void OnDecoShopItemClicked(DecoShopItemUI clickedDecoItem)
    {
        // Owned or default items only change activation; every other item goes to the category's
        // purchase flow.
        if (clickedDecoItem.DecorationItem.DecoIsBought || clickedDecoItem.DecorationItem.DecoIsDefault)
        {
            // Clicking the item that is already active does nothing. OnItemClicked fires before
            // SetDecoration, and SetDecoration is always called with true here.
            if(!clickedDecoItem.DecorationItem.DecoIsActive)
            {
                if (OnItemClicked != null)
                {
                    OnItemClicked(clickedDecoItem);
                }
                DecorationCategory.SetDecoration(clickedDecoItem.DecorationItem, !clickedDecoItem.DecorationItem.DecoIsActive);
            }
        }
        else
        {
            DecorationCategory.BuyDecoration(clickedDecoItem.DecorationItem);
        }
    }
}
