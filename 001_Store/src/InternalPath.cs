/*
 * Resolves and caches a "savegame/" directory inside the Android app's files directory, creating
 * it when absent. Init does its work once, and both GetPath overloads call it first.
 */
using UnityEngine;
using System.IO;

public class InternalPath : MonoBehaviour
{
	private static string path;	
	private const string dirName = "savegame/";
	private static bool initialized;
	
	public static void Init()
	{
		if (initialized)
		{
			return;
		}
		
		using (AndroidJavaClass cUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject cActivity = cUnity.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				path = cActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getCanonicalPath");
			}
		}
		
		// Adds a separator only when the platform path lacks one, so "a/files" and "a/files/" both
		// end up as "a/files/savegame/".
		if (path[path.Length - 1] != '/' && path[path.Length - 1] != '\\')
		{
			path += "/";
		}
		
		path += dirName;
		
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		initialized = true;
	}
	
	public static string GetPath()
	{
		Init();
		return path;
	}
	
	public static string GetPath(string _filename)
	{
		Init();
		return path + _filename;
	}
}
