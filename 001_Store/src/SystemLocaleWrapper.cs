/*
 * Returns the device locale from java.util.Locale's default, whose text uses underscores such as
 * "de_AT", or a fixed "de" in the editor.
 */
using UnityEngine;

public class SystemLocaleWrapper : MonoBehaviour {
	
	public static string GetPreferredLocale()
	{
		if (Application.isEditor)
		{
			return "de";
		}

		using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
			{
				return locale.Call<string>("toString");
			}
		}
	}
}
