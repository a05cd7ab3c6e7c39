/*
 * Stores per-course results and unlock progress in PlayerPrefs. Course stats use keys made of the
 * course name followed by a fixed suffix, while the last played index uses a fixed prefix followed
 * by the location. SetCourseUserStats updates the records and always overwrites the last-run
 * values. GetCourseUserStats reads them all back, giving -1 for any missing entry.
 */
using UnityEngine;

public static class GameData
{
	private const string completionTimeKey = "completionTime";

	private const string recordTimeKey = "recordTime";

	private const string recordStarCountKey = "recordStars";

	private const string starCountKey = "starCount";

	private const string errorCountKey = "errorCount";

	private const string recordErrorCountKey = "recordErrorCount";

	private const string unlockedCountKey = "unlockedCount";

	private const string lastPlayedCourseIndexKey = "lastPlayedCourseIndex";

	public static void SetLastPlayedCourseIndex(string location, int index)
	{
		PlayerPrefs.SetInt(lastPlayedCourseIndexKey + location, index);
		PlayerPrefs.Save();
	}

	public static int GetLatPlayedCourseIndex(string location)
	{
		// Returns 0 when nothing has been saved for the location.
		return PlayerPrefs.GetInt(lastPlayedCourseIndexKey + location, 0);
	}

	public static int GetTotalUnlockedCourses()
	{
		return PlayerPrefs.GetInt(unlockedCountKey);
	}

	/// <summary>
	/// Leaves the unlocked count untouched, so courses already unlocked stay unlocked.
	/// </summary>
	public static void DeleteCourseStats(string course)
	{
		PlayerPrefs.DeleteKey(course + recordTimeKey);
		PlayerPrefs.DeleteKey(course + recordStarCountKey);
		PlayerPrefs.DeleteKey(course + starCountKey);
		PlayerPrefs.DeleteKey(course + errorCountKey);
		PlayerPrefs.DeleteKey(course + recordErrorCountKey);
		PlayerPrefs.DeleteKey(course + completionTimeKey);
		PlayerPrefs.Save();
	}

	public static void SetCourseUserStats(string course, float completionTime, int starCount, int errorPoints, bool isUser = false)
	{
		string courseRecordTimeKey = course + recordTimeKey;
		string courseRecordErrorCountKey = course + recordErrorCountKey;
		string courseRecordStarCountKey = course + recordStarCountKey;
		// The defaults -1, -1 and int.MaxValue mean no record yet. int.MaxValue makes any first
		// error count beat the record.
		float recordTime = PlayerPrefs.GetFloat(courseRecordTimeKey, -1f);
		int recordStarCount = PlayerPrefs.GetInt(courseRecordStarCountKey, -1);
		int recordErrorCount = PlayerPrefs.GetInt(courseRecordErrorCountKey, int.MaxValue);
		// The unlock count rises only the first time a non-user course is finished with at least
		// one star, so a record of 0 stars still counts as never.
		if (recordStarCount < 1 && !isUser && starCount > 0)
		{
			int unlockedCount = PlayerPrefs.GetInt(unlockedCountKey, 0);
			PlayerPrefs.SetInt(unlockedCountKey, unlockedCount + 1);
		}
		if (errorPoints <= recordErrorCount)
		{
			if (errorPoints == recordErrorCount)
			{
				// A negative recordTime means no time has been stored yet.
				if (completionTime < recordTime || recordTime < 0f)
				{
					PlayerPrefs.SetFloat(courseRecordTimeKey, completionTime);
					PlayerPrefs.SetInt(courseRecordErrorCountKey, errorPoints);
				}
			}
			else
			{
				PlayerPrefs.SetFloat(courseRecordTimeKey, completionTime);
				PlayerPrefs.SetInt(courseRecordErrorCountKey, errorPoints);
			}
		}
		// The star record is kept separately from the time and error record.
		if (starCount > recordStarCount)
		{
			PlayerPrefs.SetInt(courseRecordStarCountKey, starCount);
		}
		// The last-run values are written on every call, whatever the record outcome.
		PlayerPrefs.SetInt(course + starCountKey, starCount);
		PlayerPrefs.SetInt(course + errorCountKey, errorPoints);
		PlayerPrefs.SetFloat(course + completionTimeKey, completionTime);
		PlayerPrefs.Save();
	}

	public static void GetCourseUserStats(string course, out float completionTime, out float recordTime, out int starCount, out int recordStarCount, out int recordErrorPoints, out int lastErrorPoints)
	{
		completionTime = PlayerPrefs.GetFloat(course + completionTimeKey, -1f);
		recordTime = PlayerPrefs.GetFloat(course + recordTimeKey, -1f);
		starCount = PlayerPrefs.GetInt(course + starCountKey, -1);
		recordStarCount = PlayerPrefs.GetInt(course + recordStarCountKey, -1);
		// Missing here reads as -1, unlike the int.MaxValue default used inside
		// SetCourseUserStats.
		recordErrorPoints = PlayerPrefs.GetInt(course + recordErrorCountKey, -1);
		lastErrorPoints = PlayerPrefs.GetInt(course + errorCountKey, -1);
	}
}
