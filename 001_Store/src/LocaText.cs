/*
 * Fills the sibling Text component once from LocaManager by id, leaving the text unchanged for an
 * empty id, then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocaText : MonoBehaviour {

	public string id;
	public FontType fontType;

	// Use this for initialization
	void Awake () {

		Text text = GetComponent<Text>();
		
		if (text == null)
		{		
			Debug.LogError("LocaText: no text component found in " + gameObject.name);
			return;
		}

		if (!string.IsNullOrEmpty(id))
		{
			text.text = LocaManager.GetString(id);
		}
		
		enabled = false;
	}
}
