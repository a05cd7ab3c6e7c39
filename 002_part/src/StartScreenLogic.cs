/*
 * Persists across scene loads. On Awake it activates the Facebook SDK, initializing it first with
 * a callback if needed, then initializes the cross-promo wrapper and hides both the cross promo
 * and the store start button. Lock requests are granted at once by invoking the callback, while
 * release and tap do nothing.
 */
using Store;
using UnityEngine;

public class StartScreenLogic : MonoBehaviour
{
	public Font fontNormal;

	public CrossPromoWrapper crossPromoWrapper;

	private CrossPromo.Options crossPromoOptions;

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		if (!Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.Init(FacebookInitCallback);
		}
		else
		{
			Facebook.Unity.FB.ActivateApp();
		}
		crossPromoWrapper.Init();
		CrossPromo.CrossPromo.SetState(CrossPromo.State.Hidden);
		IngameStoreUI.ShowStartButton(false);
	}

	private void FacebookInitCallback()
	{
		if (Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.ActivateApp();
		}
		else
		{
			Debug.LogError("Facebook api did non initalize! fuck you facebook!");
		}
	}

	public void OnRequestLock(CrossPromo.StandardDelegate _callback)
	{
		_callback();
	}

	public void OnReleaseLock()
	{
	}

	public void OnButtonTapped()
	{
	}
}
