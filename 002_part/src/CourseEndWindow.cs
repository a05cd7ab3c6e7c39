/*
 * Shows the end-of-course results window: it reads the finished course's stats, derives a coin
 * reward from earned stars, and lets the player double it once through a rewarded ad. On confirm,
 * the coins fly as individual animated objects toward the scene's coin icon. Each coin is
 * subtracted from the displayed count when its flight starts and added to the store when it
 * arrives. Once no coin is still animating, the window closes and the course selection screen
 * loads. Any coins still counted in coinsToAward when the object is destroyed are added to the
 * store directly.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using static EasingFunctions;

public class CourseEndWindow : UIWindow
{

	public MainLogic mainLogic = null;

	public TutorialStep endWindTutorial;

	public GameObject doublePointsButton;
	public AudioSource doublePointsSound;
	public AudioSource coinsStartCollectSound;
	public GameObject coinsObject;

	public Button[] buttons;

	public Text completionTimeText;
	public Text recordTimeText = null;
	public Text recordErrorPointsText;
	public Text errorPointsText;

	public Text coinsText;
	public Text plusSignText;

	public Image coinImage;
	public AnimatedCoin animatedCoinPrefab = null;
	public Transform animatedCoinsParent = null;

	public float coinCollectAnimationDuration = 0.2f;
	public EaseType coinCollectAnimationType;
	public float coinCollectDelayBetweenCoins = 0.05f;
	public float maxTotalCoinCollecAnimationDuration = 2.0f;

	public Vector3 tangentIn;
	public Vector3 tangentOut;

	public float tangentInMultitplier;
	public float tangentOutMultiplier;

	public float tangentInAngleVarianceMin = -10;
	public float tangentInAngleVarianceMax = 10;
	public float tangentOutAngleVarianceMin = -10;
	public float tangentOutAngleVarianceMax = 10;

	public float coinScaleStart = 0.95f;
	public float coinScaleMiddle = 2;
	public float coinScaleEnd = 0.95f;
	public bool scaleUsesNormalizedAnimationTime = false;

	public StarsAnimation starsAnimation;

	public float starAnimationDelay = 1.0f;

	/// <summary>
	/// Maps a course difficulty code to the coins given per earned star for built-in courses.
	/// </summary>
	[System.Serializable]
	public struct DifficultyCoinRewardPair
	{
		public string difficultyCode;
		public int baseCoinAward;
	}

	public DifficultyCoinRewardPair[] difficultyRewards;

	/// <summary>
	/// Remaining reward; set from stars in OnBegun, doubled by the ad, then counted down by
	/// CoinAnimationStarted as each coin begins to fly.
	/// </summary>
	private int coinsToAward = 0;
	private AnimatedCoin[] animatedCoins = null;

	private bool earnedDoublePoints = false;
	public Vector3 startScale;
	public UIScaleAnimation coinTextScaleAnimation;

	protected override void OnBegun()
	{
		base.OnBegun();

		coinTextScaleAnimation.Init();

		float compTime, recordTime;
		int earnedStars, recordStars, recordErrorPoints, errorPoints;

		// Stats for the just-finished course, looked up by the selected file path.
		GameData.GetCourseUserStats(GamePlayData.SelectedCourseFilePath, out compTime, out recordTime, out earnedStars, out recordStars, out recordErrorPoints, out errorPoints);

		completionTimeText.text = compTime.ToString("F3");
		// A record time at or below epsilon means no record exists yet, so the field is left
		// blank.
		recordTimeText.text = recordTime > Mathf.Epsilon ? recordTime.ToString("F3") : string.Empty;

		// -1 marks a missing record, which is shown as an empty field.
		recordErrorPointsText.text = recordErrorPoints > -1 ? recordErrorPoints.ToString() : string.Empty;
		errorPointsText.text = errorPoints.ToString();

		int coinBase = 0;

		// User-made courses give 1 coin per star; built-in courses use the first matching
		// difficulty entry, and an unmatched code leaves the base at 0, so no coins are awarded.
		if(GamePlayData.IsUserCourse)
		{
			coinBase = 1;
		}
		else
		{
			for (int i = 0; i < difficultyRewards.Length; i++)
			{
				if(difficultyRewards[i].difficultyCode.Equals(BasicSceneLogic.CurrentCourseData.DifficultyCode))
				{
					coinBase = difficultyRewards[i].baseCoinAward;
					break;
				}
			}
		}

		// Example: 3 stars on a difficulty worth 5 gives 15 coins.
		coinsToAward = earnedStars * coinBase;
		coinsText.text = coinsToAward.ToString();

		starsAnimation.SetStars(earnedStars, starAnimationDelay);

		coinsObject.SetActive(coinsToAward > 0);

		doublePointsButton.SetActive(RewardedAds.IsRewardedVideoAvailable && coinsToAward > 0  && Application.internetReachability != NetworkReachability.NotReachable);

		TutorialManager.SetTutorial(endWindTutorial);
	}

	protected override void Update()
	{
		base.Update();

		// Re-evaluated every frame because ad availability and connectivity can change while the
		// window is open; once doubling has been earned, the button stays hidden.
		doublePointsButton.SetActive(!earnedDoublePoints && RewardedAds.IsRewardedVideoAvailable && coinsToAward > 0  && Application.internetReachability != NetworkReachability.NotReachable);
	}

	/// <summary>
	/// Credits whatever is still in coinsToAward, for example when the window goes away before the
	/// flight animation. Coins already started have been subtracted by CoinAnimationStarted, so
	/// they are not counted here.
	/// </summary>
	private void OnDestroy()
	{
		if(Store.IngameStore.initialized == true)
		{
			if(coinsToAward > 0)
			{
				Store.IngameStore.AddCoins(coinsToAward);
			}
		}
	}

	void OnRewardedVideoCompleted()
	{
		Debug.Log("Rewarded video complete");

		coinsToAward *= 2;
		earnedDoublePoints = true;
		doublePointsButton.SetActive(false);

		StartCoroutine(CountAnimation());
	}

	/// <summary>
	/// Waits half a second of unscaled time, then shows the doubled amount in yellow and drives the
	/// text's scale animation by hand, once per frame, until it finishes.
	/// </summary>
	IEnumerator CountAnimation()
	{
		yield return new WaitForSecondsRealtime(0.5f);

		doublePointsSound.Play();

		coinsText.text = coinsToAward.ToString();
		coinsText.color = Color.yellow;

		coinTextScaleAnimation.MyRectTransform.localScale = startScale;

		coinTextScaleAnimation.StartAnimation();

		while(coinTextScaleAnimation.AnimationRunning)
		{
			coinTextScaleAnimation.AnimationUpdate();

			yield return null;
		}
	}

	public void OnDoubleCoinButtonClicked()
	{
		if(!earnedDoublePoints)
		{
			Debug.Log("ShowAd for double coins");

			RewardedAds.ShowDoubleCoinAmountAd(OnRewardedVideoCompleted);
			TrackingEvents.DoublePointsStartedEvent();
		}
	}

	public void OnConfirmClicked()
	{
		if(coinsToAward == 0)
		{
			// Nothing to collect, so the screen switches immediately without the coin flight.
			mainLogic.SwitchToCourseSelectionScreen(0.5f);
			Close(false);
		}
		else
		{
			coinsStartCollectSound.Play();

			animatedCoins = new AnimatedCoin[coinsToAward];
			// Straight-line distance from this window's coin image to the scene's coin icon; both
			// curve tangents are scaled by it, so the arc keeps its shape at any distance.
			Vector3 toTargetVector = (coinImage.transform.position - BasicSceneLogic.CoinImage.transform.position);
			float distance = toTargetVector.magnitude;

			float tangentInDistance = distance * tangentInMultitplier;
			float tangentOutDistance = distance * tangentOutMultiplier;

			Vector3 tangentDirIn = tangentIn.normalized;
			Vector3 tangentDirOut = tangentOut.normalized;

			float delay = coinCollectDelayBetweenCoins;

			// Caps the total stagger. Example: 60 coins at 0.05 s would take 3 s, over a 2 s cap,
			// so the delay becomes 2 / 60 ≈ 0.033 s.
			if(coinsToAward * delay > maxTotalCoinCollecAnimationDuration)
			{
				delay = maxTotalCoinCollecAnimationDuration / coinsToAward;
			}

			for (int i = 0; i < animatedCoins.Length; i++)
			{
				// The same random angle is applied to the in tangent and mirrored on the out
				// tangent, so each coin takes a slightly different symmetric-looking arc.
				float tempAngleOffset = Random.Range(tangentInAngleVarianceMin, tangentInAngleVarianceMax);
				Vector3 tempTangentIn = Quaternion.Euler(0, 0, tempAngleOffset) * tangentDirIn * tangentInDistance;

				Vector3 tempTangentOut = Quaternion.Euler(0, 0, -tempAngleOffset) * tangentDirOut * tangentOutDistance;

				var coin = Instantiate(animatedCoinPrefab, animatedCoinsParent, false);
				// Each new coin is moved to the front of the sibling list, so later coins are
				// drawn behind earlier ones.
				coin.transform.SetAsFirstSibling();

				animatedCoins[i] = coin;

				coin.Init(CollectCoin, null, CoinAnimationStarted);
				coin.SetScaleAnimationProperties(coinScaleStart, coinScaleMiddle, coinScaleEnd, scaleUsesNormalizedAnimationTime);
				coin.StartAnimationCurved(coinImage.transform.position, BasicSceneLogic.CoinImage.transform.position, tempTangentIn, tempTangentOut, coinCollectAnimationType, coinCollectAnimationDuration, delay * i, true);
			}

			// Buttons are disabled so confirm or doubling cannot run again while coins are flying.
			foreach (var b in buttons)
			{
				b.interactable = false;
			}
		}
	}

	void CoinAnimationStarted(AnimatedCoin coin)
	{
		// The displayed count drops as each coin leaves; at zero, the number and plus sign are
		// hidden.
		coinsToAward--;
		coinsText.text = coinsToAward.ToString();

		if(coinsToAward == 0)
		{
			coinsText.enabled = false;
			plusSignText.enabled = false;
		}
	}

	/// <summary>
	/// Called when a coin arrives. It credits one coin, destroys that coin and clears its slot,
	/// then counts the other coins still animating. When none remain, it leaves for course
	/// selection.
	/// </summary>
	void CollectCoin(AnimatedCoin coin)
	{
		if(Store.IngameStore.initialized == true)
		{
			Store.IngameStore.AddCoins(1);
		}

		int stillAnimating = 0;

		for (int i = 0; i < animatedCoins.Length; i++)
		{
			var c = animatedCoins[i];

			if(c == coin)
			{
				coin.transform.SetParent(null);
				Destroy(coin.gameObject);
				animatedCoins[i] = null;

				c = null;
			}

			if(c != null && c.Animating)
			{
				stillAnimating++;
			}
		}

		if(stillAnimating == 0)
		{
			mainLogic.SwitchToCourseSelectionScreen(0.5f);
			Close(false);
		}
	}
}
