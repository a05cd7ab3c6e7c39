/*
 * Drives one entry of the decoration shop list for a single DecoItem. Initialize must run first,
 * since every other method reads DecorationItem. It stores the click callback, sets the sprite,
 * name and cost text, and calls UpdateVisualStatus to show the active, disabled and cost markers.
 * OnCoinCountChanged lets the item recompute its locked state, turns on the "run" animator flag
 * when the item has just become unlocked, and dims entries the player cannot afford. BecameVisible
 * and BecameInvisible start and cancel a timer that turns that flag off again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DecoItem = DecoShopItem;

public class DecoShopItemUI : MonoBehaviour {

    /// Constants

    private const string lockedPlayerPrefsKey = "locked";
    private const string boughtPlayerPrefsKey = "bought";
    private const string activePlayerPrefsKey = "active";

    /// Serialized private vars

    [SerializeField]
    private float animationStopDelay = 3f;

    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private Text coinCostText;

    [SerializeField]
    private Text decoDebugName;

    [SerializeField]
    private GameObject coinCostObject;

    [SerializeField]
    private Image decoItemImage;

    [SerializeField]
    private Image isActiveImage;

    [SerializeField]
    private Image isDisabledImage;

    [SerializeField]
    private Animator myAnimator;

    [SerializeField]
    private CanvasGroup myCanvasGroup;

    /// Private vars

    private DecoShopCategoryUI.CategoryItemClickedCallback onItemClickedCallback;
    private Coroutine delayedStopRoutine;

    /// <summary>
    /// Hash of the same "run" parameter that OnCoinCountChanged and DelayedStop set by name, so
    /// renaming it means changing all three places.
    /// </summary>
    private int unlockedAnimationHash = Animator.StringToHash("run");

    /// Public properties

    public DecoItem DecorationItem { get; private set; }

    public RectTransform MyRectTransform {
        get { return rectTransform; }
    }

    /// USED FUNCTIONS

    public void Initialize(DecoItem decoItem, DecoShopCategoryUI.CategoryItemClickedCallback onClickCallback) {
        onItemClickedCallback = onClickCallback;

        DecorationItem = decoItem;

        UpdateVisualStatus();

        decoDebugName.text = decoItem.DecoItemID;
        decoItemImage.sprite = decoItem.DecoShopSprite;

        if (DecorationItem.DecoIsDefault)
            coinCostObject.SetActive(false);
        else
            coinCostText.text = DecorationItem.DecoCoinCost.ToString();
    }

    public void OnItemClicked() {
        if (onItemClickedCallback != null)
            onItemClickedCallback(this);
        else
            Debug.LogWarning("DecoShopItemUI is missing the onClick callback");
    }

    public void OnCoinCountChanged(int newCoinCount) {
        // Read before UpdateLockedStatus so the change can be detected. An item that was locked
        // before, is unlocked after and is not yet bought starts the animation.
        bool oldIsLocked = DecorationItem.DecoIsLocked;
        DecorationItem.UpdateLockedStatus(newCoinCount);

        if (oldIsLocked && !DecorationItem.DecoIsLocked && !DecorationItem.DecoIsBought)
            myAnimator.SetBool("run", true);

        UpdateFade(newCoinCount);
    }

    public void UpdateVisualStatus() {
        if (DecorationItem.DecoIsDefault) {
            isActiveImage.enabled = DecorationItem.DecoIsActive;
            isDisabledImage.enabled = !DecorationItem.DecoIsActive;
        }
        else {
            // Paid items show their cost until bought, and show an active or disabled marker only
            // after purchase, so an unbought item shows neither.
            coinCostObject.SetActive(!DecorationItem.DecoIsBought);
            isActiveImage.enabled = DecorationItem.DecoIsActive && DecorationItem.DecoIsBought;
            isDisabledImage.enabled = !DecorationItem.DecoIsActive && DecorationItem.DecoIsBought;
        }
    }

    public void BecameVisible() {
        // The stop timer starts only while the entry is visible, so the animation keeps running
        // until the player has actually seen it for animationStopDelay seconds. A pending stop is
        // kept, so BecameInvisible can cancel it.
        if (myAnimator.GetBool(unlockedAnimationHash) && delayedStopRoutine == null)
            delayedStopRoutine = StartCoroutine(DelayedStop());
    }

    public void BecameInvisible() {
        if (delayedStopRoutine != null) {
            StopCoroutine(delayedStopRoutine);
            delayedStopRoutine = null;
        }
    }

    private IEnumerator DelayedStop() {
        // Realtime wait, so the stop still happens while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(animationStopDelay);

        myAnimator.SetBool("run", false);
        // Cleared so a later BecameVisible can start a new timer.
        delayedStopRoutine = null;
    }

    private void UpdateFade(int coincount) {
        // Example: cost 50 with 30 coins, not bought and not default, gives 0.5; at 50 coins it
        // gives full alpha.
        myCanvasGroup.alpha = (coincount >= DecorationItem.DecoCoinCost || DecorationItem.DecoIsBought || DecorationItem.DecoIsDefault) ? 1f : 0.5f;
    }
}
