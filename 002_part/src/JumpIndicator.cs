/*
 * Shows one marker whose size reflects a jump value and whose color reflects a pass, fail or
 * uncertain verdict. Static methods drive the instance stored by the most recent Awake. SetValue
 * scales and recolors the marker, Show and Hide toggle it, and SetFade picks whether Update fades
 * its alpha toward 0 or 1.
 */
using UnityEngine;

public class JumpIndicator : MonoBehaviour {

	static JumpIndicator instance;
	
	static Color greenColor = Color.green;
	static Color yellowColor = Color.yellow;
	static Color redColor = Color.red;

	static Vector3 markerScale;

	public float identityScale;
	public GameObject marker;
	/// <summary>
	/// Color changes go to this shared material, so every renderer that uses it changes as well.
	/// </summary>
	static Material sharedMarkerMaterial;

	static float currentFade = 0;
	static bool fading = false;

	public float fadeOutSpeed = 2.5f;
	public float fadeInSpeed = 5;

	public static float Value
	{
		get; private set;
	}

	public enum JumpIndicatorValidity
	{
		Fail,
		Pass,
		Uncertain,
	}
	
	void Awake()
	{
		sharedMarkerMaterial = marker.GetComponent<Renderer>().sharedMaterial;

		// This must be set before SetValue below, which does nothing while instance is null; that
		// Fail call then replaces the yellow with red.
		instance = this;
		
		sharedMarkerMaterial.color = Color.yellow;
		SetValue(0, JumpIndicatorValidity.Fail);
	}
	
	void Update()
	{
		if (fading)
		{
			currentFade = Mathf.MoveTowards(currentFade, 0f, fadeOutSpeed * Time.deltaTime);
		}
		else
		{
			currentFade = Mathf.MoveTowards(currentFade, 1f, fadeInSpeed * Time.deltaTime);
		}

		// SetValue writes an opaque color, so this line puts the current fade back into the alpha.
		Color col = sharedMarkerMaterial.color;
		col.a = currentFade;
		sharedMarkerMaterial.color = col;
	}

	public static void SetValue(float val, JumpIndicatorValidity certainty)
	{
		if (instance != null)
		{
			Value = val;
			// With identityScale 2, a val of 0.5 gives 1, a val of 1.5 is clamped to 2, and any
			// negative val gives 0.
			float scale = Mathf.Clamp(val * instance.identityScale, 0, instance.identityScale);
			markerScale.x = scale;
			markerScale.y = scale;
			markerScale.z = scale;
			instance.marker.transform.localScale = markerScale;
			
			switch (certainty)
			{
				case JumpIndicatorValidity.Fail:
					sharedMarkerMaterial.color = redColor;
					break;
				case JumpIndicatorValidity.Pass:
					sharedMarkerMaterial.color = greenColor;
					break;
				case JumpIndicatorValidity.Uncertain:
					sharedMarkerMaterial.color = yellowColor;
					break;
				default:
					break;
			}
		}
	}

	public static void Show()
	{
		if (instance != null)
		{
			instance.gameObject.SetActive(true);
		}
	}

	public static void Hide()
	{
		if (instance != null)
		{
			instance.gameObject.SetActive(false);
		}
	}

	public static void SetFade(bool fade)
	{
		fading = fade;
	}
}
