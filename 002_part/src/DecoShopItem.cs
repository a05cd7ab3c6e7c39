/*
 * Represents one purchasable decoration and stores its locked, bought and active flags in
 * PlayerPrefs. Initialize must run before the other members: it collects the IDecoration
 * components on the same object and builds each key from the category ID, the object name and a
 * suffix. For example, category "Walls" and item "Brick" give the key "WallsBrickbought". Every
 * setter saves immediately, and SetDecoration also forwards the state to every IDecoration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DecoShopItem : MonoBehaviour
{
    [SerializeField]
    int coinCost = -1;

    [SerializeField]
    Sprite shopSprite;
    [SerializeField]
    bool isDefault = false;

    const string lockedPlayerPrefsKey = "locked";
    const string boughtPlayerPrefsKey = "bought";
    const string activePlayerPrefsKey = "active";

    string lockedKey = string.Empty;
    string boughtKey = string.Empty;
    string activeKey = string.Empty;

    string decoItemID = string.Empty;
    /// <summary>
    /// Filled by Initialize; SetDecoration before Initialize would find it null.
    /// </summary>
    IDecoration[] decorations;

    public int DecoCoinCost
    {
        get
        {
            return coinCost;
        }
    }

    public Sprite DecoShopSprite
    {
        get
        {
            return shopSprite;
        }
    }
    public string DecoItemID
    {
        get
        {
            return decoItemID;
        }
    }

    public bool DecoIsDefault
    {
        get
        {
            return isDefault;
        }
    }

    public bool DecoIsLocked
    {
        get; private set;
    }

    public bool DecoIsBought
    {
        get; private set;
    }


    public bool DecoIsActive
    {
        get; private set;
    }

    public void Initialize(string categoryID)
    {
        decorations = GetComponents<IDecoration>();
        decoItemID = gameObject.name;
        string keyBase = categoryID + gameObject.name;
        lockedKey = keyBase + DecoShopItem.lockedPlayerPrefsKey;
        boughtKey = keyBase + DecoShopItem.boughtPlayerPrefsKey;
        activeKey = keyBase + DecoShopItem.activePlayerPrefsKey;

        // Keys that do not exist yet read as locked, not bought and inactive; default items stay
        // clickable because callers check DecoIsDefault separately.
        DecoIsLocked = Convert.ToBoolean(PlayerPrefs.GetInt(lockedKey, 1));
        DecoIsBought = Convert.ToBoolean(PlayerPrefs.GetInt(boughtKey, 0));
        DecoIsActive = Convert.ToBoolean(PlayerPrefs.GetInt(activeKey, 0));
    }

    public void ResetItem()
    {
        // Only PlayerPrefs change here; the in-memory flags and the decorations keep their values
        // until Initialize reads the keys again.
        if (isDefault)
        {
            PlayerPrefs.SetInt(lockedKey, 0);
            PlayerPrefs.SetInt(boughtKey, 1);
            PlayerPrefs.SetInt(activeKey, 1);
        }
        else
        {
            PlayerPrefs.SetInt(lockedKey, 1);
            PlayerPrefs.SetInt(boughtKey, 0);
            PlayerPrefs.SetInt(activeKey, 0);
        }
        PlayerPrefs.Save();
    }

    public void UpdateLockedStatus(int newCoinCount)
    {
        // An item is locked when the balance is below its cost: 40 coins against a cost of 50 lock
        // it, and 50 coins unlock it.
        DecoIsLocked = newCoinCount < DecoCoinCost;
        PlayerPrefs.SetInt(lockedKey, Convert.ToInt32(DecoIsLocked));
        PlayerPrefs.Save();
    }

    public void SetBought()
    {
        DecoIsBought = true;
        TrackingEvents.DecorationBoughtEvent(decoItemID);
        PlayerPrefs.SetInt(boughtKey,Convert.ToInt32(DecoIsBought));
        PlayerPrefs.Save();
    }

    public void SetDecoration(bool value)
    {
        DecoIsActive = value;
        PlayerPrefs.SetInt(activeKey, Convert.ToInt32(DecoIsActive));
        PlayerPrefs.Save();

        foreach (var decoration in decorations)
        {
            decoration.SetDecoration(value);
        }
    }
}
