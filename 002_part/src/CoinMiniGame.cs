/*
 * Spawns a batch of coins at random spots in a spawn area and flies each one to a collection
 * point, crediting one store coin per coin collected. Coins are tracked in a list. Clicking a
 * coin, or calling CollectAllCoins, starts its flight with collect-on-end set. The coin's end
 * callback then removes it from the list, credits the store and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinMiniGame : MonoBehaviour
{
    public AnimatedCoin coinPrefab;
    public RectTransform spawnArea;
    public RectTransform collectionCoins;
    public AudioSource coinCollectSound;
    public AudioSource coinSpawnSound;
    public EasingFunctions.EaseType collectAnimationEasing;

    public float coinCollectAnimationDuration;
    public float delayBetweenAutomaticCoinCollection;
    public float delayBetweenCoinSpawns;
    public int debugCoinSpawnCount;
    public float scaleMaxVariance = 0.1f;

    private List<AnimatedCoin> currentCoins;

    public void SpawnCoins(int coinsToSpawn)
    {
        // Coins still on screen are sent off first. The list is then replaced, so their later
        // Remove calls find nothing and the coins are simply credited and destroyed.
        CollectAllCoins();

        currentCoins = new List<AnimatedCoin>(coinsToSpawn);

        Vector3 scale = Vector3.one;

        if(coinSpawnSound != null)
        {
            coinSpawnSound.Play();
        }

        for (int i = 0; i < coinsToSpawn; ++i)
        {
            AnimatedCoin newCoin = Instantiate(coinPrefab);

            newCoin.animationTarget.SetParent(spawnArea, false);

            float sign = 1f;
            // Each coin gets a uniform scale between 1 and 1 + scaleMaxVariance, for example 1.07
            // with a roll of 0.07.
            float scaleFixed = sign + Random.Range(0f, scaleMaxVariance);
            scale.Set(scaleFixed, scaleFixed, scaleFixed);
            newCoin.coinImage.transform.localScale = scale;

            // Picks a random position within the spawn area's width and height, measured from the
            // coin's anchor.
            newCoin.animationTarget.anchoredPosition = new Vector3(Random.Range(0, spawnArea.rect.width), Random.Range(0, spawnArea.rect.height));
            newCoin.Init(CollectCoin, CoinClicked, CoinAnimationStarted);
            // Spawns are staggered: coin i appears after i times delayBetweenCoinSpawns.
            newCoin.StartSpawnAnimation(i * delayBetweenCoinSpawns);          
            currentCoins.Add(newCoin);
        }
    }

    private void CoinAnimationStarted(AnimatedCoin coin)
    {
        coinCollectSound.PlayOneShot(coinCollectSound.clip);
    }

    private void CoinClicked(AnimatedCoin coin)
    {
        // Cancels a pending delayed spawn before the flight starts.
        coin.StopAnimations();
        coin.StartAnimation(coin.transform.position, collectionCoins.position, collectAnimationEasing,
        coinCollectAnimationDuration, 0, true);
    }

    private void CollectCoin(AnimatedCoin coin)
    {
        currentCoins.Remove(coin);

        if(Store.IngameStore.initialized)
            Store.IngameStore.AddCoins(1);

        Destroy(coin.gameObject);
    }
    
    void Update()
    {     
    }

    public void CollectAllCoins()
    {
        if (currentCoins != null)
        {
            for (int i = 0; i < currentCoins.Count; ++i)
            {
                var coin = currentCoins[i];
                // Flights are staggered by index, so coin 2 leaves after twice
                // delayBetweenAutomaticCoinCollection.
                coin.StartAnimation(coin.transform.position, collectionCoins.position, collectAnimationEasing,
                    coinCollectAnimationDuration, i * delayBetweenAutomaticCoinCollection, true);
            }
        }
    }

    void OnDestroy()
    {
        if (currentCoins != null)
        {
            // CollectCoin removes the first entry on each pass, so the loop drains the list,
            // crediting and destroying every remaining coin at once.
            while(currentCoins.Count > 0)
            {
                CollectCoin(currentCoins[0]);
            }
        }
    }
}
