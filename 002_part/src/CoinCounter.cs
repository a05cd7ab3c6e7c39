/*
 * Shows the store's coin total as text, plays a sound when the total rises, and replays a scale
 * animation on each animated update. Init subscribes to IngameStore.coinsChanged when the store is
 * initialized, and OnDestroy unsubscribes under the same check. Store events and direct calls both
 * go through UpdateCoinCount.
 */
using UnityEngine;
using System.Collections;
using Store;

public class CoinCounter : UIWindow {

    public AudioSource coinAddedSound;
    public UnityEngine.UI.Text cointCountText;

    public Vector3 startScale;

    public UIScaleAnimation sizeAnimation;

    private int currentCoinCount;

    public override void Init()
    {
        base.Init();

        // Create disabled animations
        sizeAnimation.Init();

        if (IngameStore.initialized)
        {
            IngameStore.coinsChanged += InternalUpdateCoinCount;
        }

        // Initialize
        currentCoinCount = IngameStore.coins;
        UpdateCoinCount(IngameStore.coins, false);
    }

    // --------------------------------------------------------
    // Cleanup
    void OnDestroy()
    {
        if (IngameStore.initialized)
        {
            IngameStore.coinsChanged -= InternalUpdateCoinCount;
        }
    }

    void InternalUpdateCoinCount(int coinCount)
    {
        UpdateCoinCount(coinCount);
    }

    // --------------------------------------------------------
    public void UpdateCoinCount(int coinCount, bool animate = true)
    {
        cointCountText.text = coinCount.ToString();

        // This comparison runs before currentCoinCount is overwritten, so a drop or an unchanged
        // total updates the text silently.
        if (coinCount > currentCoinCount)
        {
            coinAddedSound.PlayOneShot(coinAddedSound.clip);
        }
        currentCoinCount = coinCount;
            
        if (animate)
        {
            // Stop count animation, start new
            StopAllCoroutines();
            StartCoroutine(CountAnimation());
        }
    }

    // --------------------------------------------------------
    IEnumerator CountAnimation()
    {
        sizeAnimation.MyRectTransform.localScale = startScale;
        sizeAnimation.StartAnimation();

        while (sizeAnimation.AnimationRunning)
        {
            sizeAnimation.AnimationUpdate();
            yield return null;
        }
    }
}
