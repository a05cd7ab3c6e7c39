/*
 * Holds one jump obstacle: its jump data, the arrow that marks it as the next jump, its order
 * index and an error flag raised by its pieces. Initialize clears the flag and readies each
 * ObstaclePiece child, with physics on only in playable mode. CombineMeshes merges static child
 * meshes by material, and CreateBars swaps placeholder children under barRoot for bar prefabs plus
 * support colliders.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Obstacle : EditorObjectAsset
{
	public JumpData jumpData;

	public static readonly int obstacleLayer = 10;
	public static readonly int obstacleBarLayer = 21;

	public GameObject arrow;

	/// <summary>
	/// This is the obstacle's place in the course; ObstacleCourse.BuildCourse sets it, and it is -1
	/// until then.
	/// </summary>
	public int jumpOrder = -1;

	public float MinAllowedDot = 0.75f;
	
	public bool IsInError
	{
		get; private set;
	}

	public Transform barRoot;
	const string baseBarPath = "BarPrefabs/";
	const float barLength = 2.8f;

	static Vector3 supportSize = new Vector3(0.075f, 0.025f, 0.075f);

	public bool useBarSupports = true;

	void Awake()
	{
		// Raises the arrow slightly, in play only, so edit-mode Awakes do not add up in the saved
		// prefab.
		if (Application.isPlaying)
			arrow.transform.localPosition += Vector3.up * 0.025f;
		HideUserInterface();
	}

	public void Initialize()
	{
		IsInError = false;

		ObstaclePiece[] pieces = this.GetComponentsInChildren<ObstaclePiece>();
		bool playable = mode == Mode.playable;
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].Init(this, playable);
		}
	}

	public void SetErrorState()
	{
		IsInError = true;
	}

	public void CombineMeshes()
	{
		//find all child meshes
		MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>();

		//arrange the sorting order based on their shared materials
		Dictionary<string, List<MeshFilter>> combineGroup = new Dictionary<string, List<MeshFilter>>();

		//group meshes to combine
		for (int i = 0; i < meshes.Length; i++)
		{
			// Pieces on ObstaclePiece.Layer keep their own objects and rigidbodies, so they are
			// neither merged nor destroyed.
			if (meshes[i].gameObject.layer == ObstaclePiece.Layer)
			{
				continue;
			}

			MeshRenderer mr = meshes[i].GetComponent<MeshRenderer>();

			List<MeshFilter> meshList;
			if (combineGroup.TryGetValue(mr.sharedMaterial.name, out meshList))
			{
				meshList.Add(meshes[i]);
			}
			else
			{
				meshList = new List<MeshFilter>(1);
				meshList.Add(meshes[i]);

				combineGroup.Add(mr.sharedMaterial.name, meshList);
			}
		}

		//combine meshes
		foreach (string key in combineGroup.Keys)
		{
			List<MeshFilter> meshList = combineGroup[key];
			
			// A lone mesh gains nothing from merging and is left in place.
			if (meshList.Count < 2)
			{
				continue;
			}
			
			// The new object sits at the world origin with no rotation, and SetParent keeps that
			// world pose. Vertices baked with each source's localToWorldMatrix therefore land
			// where the sources were.
			GameObject combinkedGO = new GameObject("combineMeshes_" + key);
			combinkedGO.layer = 25;
			combinkedGO.transform.position = Vector3.zero;
			combinkedGO.transform.rotation = Quaternion.identity;
			combinkedGO.transform.SetParent(transform, true);
			
			MeshRenderer combinedMR = combinkedGO.AddComponent<MeshRenderer>();
			MeshFilter combinedMF = combinkedGO.AddComponent<MeshFilter>();
			combinedMF.sharedMesh = new Mesh();

			// Grouping is by material name, so the whole group takes the first mesh's material.
			combinedMR.sharedMaterial = meshList[0].GetComponent<Renderer>().sharedMaterial;
			combinedMR.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
			
			CombineInstance[] combineInstances = new CombineInstance[meshList.Count];
			
			for (int i = 0; i < meshList.Count; i++)
			{
				combineInstances[i].mesh = meshList[i].sharedMesh;
				
				combineInstances[i].transform = meshList[i].transform.localToWorldMatrix;
				
				// Destroy is deferred to the end of the frame, so the source meshes can still be
				// read by CombineMeshes below.
				GameObject.Destroy(meshList[i].gameObject);
			}

			combinedMF.sharedMesh.CombineMeshes(combineInstances, true, true);
		}
	}

	public void CreateBars()
	{
		List<GameObject> bars = new List<GameObject>();
		List<GameObject> holders = new List<GameObject>();
		
		// Clearing earlier colliders first stops support colliders from piling up when CreateBars
		// runs again.
		Collider[] colliders = barRoot.GetComponents<Collider>();
		foreach (Collider c in colliders)
		{
			DestroyImmediate(c);
		}

		foreach (Transform child in barRoot)
		{
			GameObject barholder = child.gameObject;
			// Each placeholder's name picks a prefab under Resources/BarPrefabs/. A missing prefab
			// logs a warning and leaves the placeholder in place.
			GameObject prefab = Resources.Load<GameObject>(baseBarPath + barholder.name);
			
			if (prefab == null)
			{
				Debug.LogWarning(string.Format("bar with name '{0}' not found", barholder.name));
				continue;
			}

			GameObject newBar = Instantiate(prefab);

			bars.Add(newBar);
			holders.Add(barholder);

			newBar.name = barholder.name;
			newBar.transform.position = barholder.transform.position;
			newBar.transform.rotation = barholder.transform.rotation;

			if (useBarSupports)
			{
				BoxCollider bc = newBar.GetComponent<BoxCollider>();

				BoxCollider leftC = barRoot.gameObject.AddComponent<BoxCollider>();
				// The supports sit at z = ±1.4, just below the bar. With a bar collider 0.1 high,
				// the center is 0.05 + 0.025 = 0.075 under the placeholder.
				leftC.center = new Vector3(child.localPosition.x, child.localPosition.y - (bc.size.y / 2f) - supportSize.y, -1.4f);
				leftC.size = supportSize;
				leftC.material = bc.material;
				
				BoxCollider rightC = barRoot.gameObject.AddComponent<BoxCollider>();
				rightC.center = new Vector3(child.localPosition.x, child.localPosition.y - (bc.size.y / 2f) - supportSize.y, 1.4f);
				rightC.size = supportSize;
				rightC.material = bc.material;
			}
		}

		// Placeholders are destroyed and bars reparented only after the loop, so barRoot's
		// children do not change while they are being enumerated.
		foreach (GameObject go in holders)
		{
			DestroyImmediate(go);
		}


		foreach (GameObject go in bars)
		{
			go.transform.SetParent(barRoot, true);
		}
	}

	public void ShowUserInterface()
	{
		if (arrow != null)
		{
			arrow.gameObject.SetActive(true);
		}
	}

	public void HideUserInterface()
	{
		if (arrow != null)
		{
			arrow.gameObject.SetActive(false);
		}
	}
}
