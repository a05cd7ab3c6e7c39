using System;
using UnityEngine;

/// <summary>
/// Keeps the bought IAP ids that are no store item, such as the ad removal, saved across restarts.
/// </summary>
public static class SpecialIapHandler {

	public const string adRemovalId = "noads";
	private const string savekey = "SpecialIaps";

	/// <summary>
	/// True once the ad removal was bought.
	/// </summary>
	public static bool adsDisabled {
		get {
			return IsSet(adRemovalId);
		}
	}

	public static void SetIap(string _id) {
		Debug.Log("SpecialIapHandler: SetIap " + _id);
		if (IsSet(_id)) {
			return;
		}
		PlayerPrefs.SetString(savekey, PlayerPrefs.GetString(savekey, string.Empty) + _id + ";");
		PlayerPrefs.Save();
	}

	private static bool IsSet(string _id) {
		return Array.IndexOf(PlayerPrefs.GetString(savekey, string.Empty).Split(';'), _id) >= 0;
	}
}
