/*
 * Opens the Google Play page for appIdFreeGoogle and reports the result back to a named object by
 * message.
 */
using UnityEngine;

public class RateMyApp : MonoBehaviour
{
	public int showRatePopupAfterNStarts = 10;
	public string appIdFreeIos = "IOS_FREE_APP_ID";
	public string appIdFullIos = "IOS_FULL_APP_ID";
	public string appIdFreeAmazon = "AMAZON_FREE_APP_ID";
	public string appIdFullAmazon = "AMAZON_FULL_APP_ID";
	public string appIdFreeGoogle = "GOOGLE_FREE_APP_ID";
	public string appIdFullGoogle = "GOOGLE_FULL_APP_ID";
	
	private static string key = "RateMyAppStarts";
	private static string urlIosOld = "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=";
	private static string urlIos7 = "itms-apps://itunes.apple.com/app/id";
	private static string urlAmazon = "http://www.amazon.de/gp/aw/cr/";
	private static string urlGoogle = "https://play.google.com/store/apps/details?id=";
	private static string urlIos = string.Empty;

	public void ShowReviewPopup(string _receiverObjectName)
	{		
		Application.OpenURL(urlGoogle + appIdFreeGoogle);
		// The receiver is found by name and needs an OnRateMyAppButtonResult method; SendMessage
		// logs an error when no receiver exists, and Find returns null for an unknown name.
		GameObject.Find(_receiverObjectName).SendMessage("OnRateMyAppButtonResult", "review page opened");
	}
}
