/*
 * Holds one placed editor item in the scene. LoadAsset instantiates the MyAsset prefab as a child
 * at its origin, makes its rigidbodies kinematic and raises OnAssetLoaded, and OnDestroy raises
 * OnAssetDestroyed. Both events pass the prefab MyAsset, not the instance, so listeners can match
 * it against palette entries.
 */
using UnityEngine;

public class SceneEditorObject : EditorObject
{
    public delegate void AssetOperation(EditorObjectAsset asset);
    /// <summary>
    /// Static events outlive any instance, so each listener must unsubscribe itself.
    /// </summary>
    public static event AssetOperation OnAssetLoaded;
    public static event AssetOperation OnAssetDestroyed;
    public SelectionMarker MarkerManager;
    public OverlapSensor overlapSensor;
    public GameObject goalObject;
    public EditorObjectAsset LoadedAsset { get; private set; }

    public void LoadAsset()
    {
        if (MyAsset != null)
        {
            EditorObjectAsset asset = Instantiate(MyAsset, transform);
            // Instantiate appends "(Clone)" to names; copying the name keeps the prefab's.
            asset.name = MyAsset.name;
            Rigidbody[] rbs = asset.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < rbs.Length; i++)
                rbs[i].isKinematic = true;
            asset.transform.localPosition = Vector3.zero;
            asset.transform.localRotation = Quaternion.identity;

            LoadedAsset = asset;
            if (OnAssetLoaded != null)
                OnAssetLoaded.Invoke(MyAsset);
        }
    }

    public void SetAsGoalObject()
    {
        goalObject.SetActive(true);
    }

    void OnDestroy()
    {
        if (OnAssetDestroyed != null)
            OnAssetDestroyed.Invoke(MyAsset);
    }
}
