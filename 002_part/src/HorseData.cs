/*
 * Holds per-horse setup: care camera options, head and mouth transforms, a care animator and store
 * details. The display name can be overridden through PlayerPrefs under "horseName" followed by
 * storeID, falling back to the serialized name.
 */
using UnityEngine;

public class HorseData : MonoBehaviour
{
	public CameraOptions selectionZoomedInCamOptions;

	public CameraOptions selectionZoomedOutCamOptions;

	public CameraOptions brushCareCamOptions;

	public CameraOptions strokeCareCamOptions;

	public Transform headTransform;

	public Transform mouthTransform;

	public HorseCareAnimatorController horseCareAnimator;

	public string raceNameLocaID;

	[SerializeField]
	private string horseName;

	private const string horseNamePlayerPrefsKey = "horseName";

	public string storeID = string.Empty;

	public string HorseName
	{
		get
		{
			// Horses with an empty storeID all read and write the same "horseName" key.
			return PlayerPrefs.GetString(horseNamePlayerPrefsKey + storeID, horseName);
		}
	}

	public bool IsStoreItem
	{
		get
		{
			return !string.IsNullOrEmpty(storeID);
		}
	}

	public bool HasNameChanged
	{
		get
		{
			return PlayerPrefs.HasKey(horseNamePlayerPrefsKey + storeID);
		}
	}

	public bool HasBeenBought()
	{
		if (IsStoreItem)
		{
			// Only store items can count as bought. Other horses always return false.
			return Store.IngameStore.IsPurchased(storeID);
		}
		return false;
	}

	public void SetCustomizedName(string newName)
	{
		PlayerPrefs.SetString(horseNamePlayerPrefsKey + storeID, newName);
	}
}
