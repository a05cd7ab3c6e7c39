/*
 * Component exposing a list of savegame names; its Start does nothing.
 */
using UnityEngine;

public class SavegameFixer : MonoBehaviour
{
	public string[] savegames;

	void Start()
	{
	}
}
