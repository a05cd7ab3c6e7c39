using UnityEngine;

/// <summary>
/// The course's start point: its marker shows it in the editor, and a ride spawns the horse here.
/// </summary>
public class PlayerSpawn : EditorObjectAsset
{
	public GameObject marker;

	public PlayerController playerPrefab;

	/// <summary>
	/// The new horse stands where the spawn stands and faces where it faces.
	/// </summary>
	public PlayerController SpawnPlayer(Transform parent)
	{
		PlayerController player = Instantiate(playerPrefab, parent);
		player.transform.position = transform.position;
		player.transform.rotation = transform.rotation;
		return player;
	}
}
