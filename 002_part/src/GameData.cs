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
		PlayerPrefs.SetInt("lastPlayedCourseIndex" + location, index);
		PlayerPrefs.Save();
	}

	public static int GetLatPlayedCourseIndex(string location)
	{
		return PlayerPrefs.GetInt("lastPlayedCourseIndex" + location, 0);
	}

	public static int GetTotalUnlockedCourses()
	{
		return PlayerPrefs.GetInt("unlockedCount");
	}

	public static void DeleteCourseStats(string course)
	{
		PlayerPrefs.DeleteKey(course + "recordTime");
		PlayerPrefs.DeleteKey(course + "recordStars");
		PlayerPrefs.DeleteKey(course + "starCount");
		PlayerPrefs.DeleteKey(course + "errorCount");
		PlayerPrefs.DeleteKey(course + "recordErrorCount");
		PlayerPrefs.DeleteKey(course + "completionTime");
		PlayerPrefs.Save();
	}

	public static void SetCourseUserStats(string course, float completionTime, int starCount, int errorPoints, bool isUser = false)
	{
		string key = course + "recordTime";
		string key2 = course + "recordErrorCount";
		string key3 = course + "recordStars";
		float @float = PlayerPrefs.GetFloat(key, -1f);
		int @int = PlayerPrefs.GetInt(key3, -1);
		// With no record yet, any error count counts as a record.
		int int2 = PlayerPrefs.GetInt(key2, int.MaxValue);
		// The unlock count rises only the first time a non-user course is finished with at least
		// one star, so a record of 0 stars still counts as never.
		if (@int < 1 && !isUser && starCount > 0)
		{
			int int3 = PlayerPrefs.GetInt("unlockedCount", 0);
			PlayerPrefs.SetInt("unlockedCount", int3 + 1);
		}
		if (errorPoints <= int2)
		{
			// Fewer errors always set a record; with equal errors only a faster time does.
			if (errorPoints == int2)
			{
				if (completionTime < @float || @float < 0f)
				{
					PlayerPrefs.SetFloat(key, completionTime);
					PlayerPrefs.SetInt(key2, errorPoints);
				}
			}
			else
			{
				PlayerPrefs.SetFloat(key, completionTime);
				PlayerPrefs.SetInt(key2, errorPoints);
			}
		}
		if (starCount > @int)
		{
			PlayerPrefs.SetInt(key3, starCount);
		}
		// The last-run values are always overwritten, whether or not they set a record.
		PlayerPrefs.SetInt(course + "starCount", starCount);
		PlayerPrefs.SetInt(course + "errorCount", errorPoints);
		PlayerPrefs.SetFloat(course + "completionTime", completionTime);
		PlayerPrefs.Save();
	}

	public static void GetCourseUserStats(string course, out float completionTime, out float recordTime, out int starCount, out int recordStarCount, out int recordErrorPoints, out int lastErrorPoints)
	{
		// -1 in any output means the value was never saved.
		completionTime = PlayerPrefs.GetFloat(course + "completionTime", -1f);
		recordTime = PlayerPrefs.GetFloat(course + "recordTime", -1f);
		starCount = PlayerPrefs.GetInt(course + "starCount", -1);
		recordStarCount = PlayerPrefs.GetInt(course + "recordStars", -1);
		recordErrorPoints = PlayerPrefs.GetInt(course + "recordErrorCount", -1);
		lastErrorPoints = PlayerPrefs.GetInt(course + "errorCount", -1);
	}
}
