/*
 * Serializable holder for one store's test-mode flag, app id and key.
 */
using UnityEngine;

namespace AppStoresSupport
{
	[System.Serializable]
	public class AppStoreSetting 
	{
		public bool IsTestMode = false;
		public string AppID = string.Empty;
		public string AppKey = string.Empty;
	}
}
