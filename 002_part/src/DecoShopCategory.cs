/*
 * Manages one group of mutually exclusive decorations: the DecoShopItem children under this
 * object, identified by the object's name. Awake initializes every item, finds the default and
 * applies the first item saved as active, or the default if none is. BuyDecoration checks
 * membership, then BuyItem checks ownership and the balance and opens a confirm popup. The chosen
 * item waits in decoItemToBuy until the popup callback marks it bought, raises the static bought
 * event, activates it and deducts its cost. SetDecoration switches off every other item and raises
 * the static set event so that the UI rows refresh.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public class DecoShopCategory : MonoBehaviour
{
    public delegate void BasicCategoryCallback(DecoShopItem item);
    public static event BasicCategoryCallback OnItemBoughtCallback;
    public static event BasicCategoryCallback OnItemSetCallback;

    public AudioSource onDecoShopItemBoughtSound;

    /// <summary>
    /// Holds the item awaiting confirmation between BuyItem and OnBuyConfirmCallback; a second
    /// BuyItem before the popup answers replaces it.
    /// </summary>
    DecoShopItem decoItemToBuy;

    /// <summary>
    /// The GameObject name also prefixes every item's PlayerPrefs keys, so renaming the object
    /// detaches its saved state.
    /// </summary>
    public string DecorationCategoryID
    {
        get
        {
            return gameObject.name;
        }
    }

    public ReadOnlyCollection<DecoShopItem> DecorationItems { get; private set; }
    public DecoShopItem DefaultDecorationItem { get; private set; }

    void Awake()
    {
        DecorationItems = new ReadOnlyCollection<DecoShopItem>(GetComponentsInChildren<DecoShopItem>(true));

        int defaultDecoCount = 0;
        foreach (var decoItem in DecorationItems)
        {
            decoItem.Initialize(DecorationCategoryID);
            // If several items are flagged as default, the last one found becomes
            // DefaultDecorationItem; the counts below only log the problem.
            if(decoItem.DecoIsDefault)
            {
                DefaultDecorationItem = decoItem;
                defaultDecoCount++;
            }
        }

        if(defaultDecoCount > 1)
        {
            Debug.LogError("Category: "+DecorationCategoryID+ " has multiple default decoration!");
        }
        if (defaultDecoCount < 1)
        {
            Debug.LogError("Category: " + DecorationCategoryID + " does not have a default decoration!");
        }

        bool activateDefaultDecoration = true;
        // Only the first saved-active item in hierarchy order is applied, and SetDecoration then
        // switches all the others off.
        foreach (var decoItem in DecorationItems)
        {
            if (decoItem.DecoIsActive)
            {
                SetDecoration(decoItem, true);
                activateDefaultDecoration = false;
                break;
            }
        }

        if(activateDefaultDecoration)
        {
            SetDecoration(DefaultDecorationItem, true);
        }
    }

    public void ResetItems()
    {
        foreach (var decoItem in DecorationItems)
        {
            decoItem.ResetItem();
        }
    }

    public void BuyDecoration(DecoShopItem itemToBuy)
    {
        if(DecorationItems.Contains(itemToBuy))
        {
            BuyItem(itemToBuy);
        }
        else
        {
            Debug.LogWarning("You dirty scumbag, you are trying to activate a decoration Item which does not belong to this category, or the category didn't get initialized in which case I might be the scumbag", itemToBuy.gameObject);
        }
    }

    public void SetDecoration(DecoShopItem itemToSet, bool value)
    {
        // Turning off the default item is refused; it loses the active state only when another
        // item is switched on.
        if(itemToSet.DecoIsDefault && value == false)
        {
            Debug.LogWarning("You cannot disable the default decoration item, it can only be deactivated by activating another decoration");
            return;
        }

        foreach (var decoItem in DecorationItems)
        {
            if (itemToSet == decoItem)
            {
                decoItem.SetDecoration(value);
            }
            else
            {
                decoItem.SetDecoration(false);
            }
        }

        // Switching a non-default item off falls back to the default. For example, deactivating
        // item B leaves the default item A active, so after any accepted call exactly one item is
        // on.
        if(value == false)
        {
           DefaultDecorationItem.SetDecoration(true);
        }

        // The event carries itemToSet even when the default is the item that ended up active.
        if(OnItemSetCallback != null)
        {
            OnItemSetCallback(itemToSet);
        }
    }

    void BuyItem(DecoShopItem itemToBuy)
    {
        if(itemToBuy.DecoIsBought)
        {
            Debug.LogWarning("You can't buy an item which was already bought");
            return;
        }

        // A cost equal to the balance is allowed, so 100 coins buy a 100-coin item.
        if (itemToBuy.DecoCoinCost <= Store.IngameStore.coins)
        {
            decoItemToBuy = itemToBuy;
            MessagePopup confirmBuyDecoPopup = PopupManager.Instance.OpenPopupWindow(OnBuyConfirmCallback, "MessagePopup", false) as MessagePopup;
            confirmBuyDecoPopup.SetData(string.Empty, LocaManager.GetString("BUY_DECO_CONFIRM"), true, string.Empty, string.Empty);
        }
        else
        {
            MessagePopup errorMessagePopup = PopupManager.Instance.OpenPopupWindow("MessagePopup") as MessagePopup;
            errorMessagePopup.SetData("ERROR", LocaManager.GetString("BUY_DECO_NOCOINS"), false, string.Empty, string.Empty);
            Debug.Log("Cannot buy clickedDecoItem, you don't have enough money hobo!", itemToBuy.gameObject);
        }
    }

    void OnBuyConfirmCallback(int callbackResult)
    {
        // Only a result of 1 counts as confirmation; any other value leaves the item unbought and
        // the coins untouched.
        if (callbackResult == 1)
        {
            onDecoShopItemBoughtSound.PlayOneShot(onDecoShopItemBoughtSound.clip);
            // The bought flag is saved before activation, and the cost is deducted last, only if
            // the store is initialized.
            decoItemToBuy.SetBought();
            OnItemBoughtCallback(decoItemToBuy);
            SetDecoration(decoItemToBuy, true);
            if (Store.IngameStore.initialized)
            {
                Store.IngameStore.AddCoins(-decoItemToBuy.DecoCoinCost);
            }
            else
            {
                Debug.LogError("store is not initialized, this should not happen!");
            }
        }
    }
}
