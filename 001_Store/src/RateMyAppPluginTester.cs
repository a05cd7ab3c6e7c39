/*
 * Draws a debug button showing the last rate result; pressing it asks the scene's RateMyApp to
 * open the review page and report back to the object named "RateMyAppPluginTester".
 */
using UnityEngine;

public class RateMyAppPluginTester : MonoBehaviour
{
	string message = "click to show rate popup";
		
	public void OnRateMyAppButtonResult(string _message)
	{		
		message = _message;
	}
	
	protected void OnGUI()
	{
		if (!string.IsNullOrEmpty(message))
		{
			bool pressed = GUI.Button( new Rect(100, 200, 400, 50), "rate my app status: " + message );
			
			if (pressed)
			{				
				RateMyApp rma = (RateMyApp)FindObjectOfType(typeof(RateMyApp));
				rma.ShowReviewPopup("RateMyAppPluginTester");
			}
		}
	}
}
