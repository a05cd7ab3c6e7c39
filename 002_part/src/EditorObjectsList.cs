/*
 * Builds the editor's item palette for the selected location and keeps its entries locked or
 * unlocked as scene objects load and are destroyed. Start loads a prefab from Resources by
 * location name, instantiates it under listParent and caches every UiEditorObject beneath it. It
 * then runs the lock check for objects already in the scene before subscribing to
 * SceneEditorObject's static events, and OnDestroy removes those handlers.
 */
using UnityEngine;

public class EditorObjectsList : MonoBehaviour
{
    public Transform listParent;
    public const string resourcesPath = "ItemsLists/";
    /// <summary>
    /// Starts empty, so lookups return null rather than failing when the prefab was not found and
    /// Start returned early.
    /// </summary>
    private UiEditorObject[] uiEditorObjects = new UiEditorObject[0];

    public UIWindow animationWindowComponent;

    private void Awake()
    {
        // Initialized in Awake, ahead of every Start.
        animationWindowComponent.Init();
    }

    void Start()
    {
        GameObject uiListObject = Resources.Load<GameObject>(resourcesPath + GamePlayData.SelectedLocationName);
        if (uiListObject == null)
        {
            Debug.LogError($"Items list at: {resourcesPath}{GamePlayData.SelectedLocationName} not found!");
            return;
        }
        Instantiate(uiListObject, listParent, false);
        uiEditorObjects = listParent.GetComponentsInChildren<UiEditorObject>();
        // Objects placed before the subscription below raised no event, so each one is checked
        // here once.
        SceneEditorObject[] activeObjects = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
        for (int i = 0; i < activeObjects.Length; i++)
        {
            OnAssetOperation(activeObjects[i].MyAsset);
        }
        SceneEditorObject.OnAssetLoaded += OnAssetOperation;
        SceneEditorObject.OnAssetDestroyed += OnAssetOperation;
    }

    private void OnDestroy()
    {
        SceneEditorObject.OnAssetLoaded -= OnAssetOperation;
        SceneEditorObject.OnAssetDestroyed -= OnAssetOperation;
    }

    void OnAssetOperation(EditorObjectAsset asset)
    {
        // Only PlayerSpawn entries are touched here; such an entry is locked while BasicSceneLogic
        // reports a count above zero for that asset and unlocked at zero.
        UiEditorObject uiObject = asset is PlayerSpawn ? GetUIObject(asset) : null;
        if (uiObject != null)
            uiObject.SetLocked(BasicSceneLogic.GetSceneCount(asset) > 0);
    }

    public UiEditorObject GetUIObject(EditorObjectAsset asset)
    {
        // Linear search by asset reference that returns the first match, or null when no entry has
        // that asset.
        for (int i = 0; i < uiEditorObjects.Length; i++)
        {
            if (uiEditorObjects[i].MyAsset == asset)
                return uiEditorObjects[i];
        }
        return null;
    }

    public void SetSelected(EditorObjectAsset asset, bool value)
    {
        for (int i = 0; i < uiEditorObjects.Length; i++)
        {
            if (uiEditorObjects[i].MyAsset == asset)
            {
                // Only the first matching entry changes.
                uiEditorObjects[i].SetSelected(value);
                return;
            }
        }
    }

    public void Open()
    {
        animationWindowComponent.Open(false);
    }

    public void Close()
    {
        animationWindowComponent.Close(false);
    }
}
