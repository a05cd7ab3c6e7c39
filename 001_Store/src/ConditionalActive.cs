/*
 * Shows or hides a set of objects to follow OnlineTester.online, either directly or inverted.
 * Start hides everything, and Update calls SetVisibility only when the derived state changes, so
 * objects are not toggled every frame.
 */
using UnityEngine;

public enum ConditionalActiveType
{
	online,
	offline
}

public class ConditionalActive : MonoBehaviour
{
	public ConditionalActiveType type;
	public GameObject[] objects;
	
	private bool state;
	
	private void Start()
	{
		SetVisibility(false);
	}
		
	private void Update()
	{
		bool lastState = state;

		switch (type)
		{
			case ConditionalActiveType.online:
				state = OnlineTester.online;
				break;
			case ConditionalActiveType.offline:
				state = !OnlineTester.online;
				break;
		}
		
		if (state != lastState)
		{
			SetVisibility(state);
		}
	}
	
	public void SetVisibility(bool _visible)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			objects[i].SetActive(_visible);
		}

		state = _visible;
	}
}
