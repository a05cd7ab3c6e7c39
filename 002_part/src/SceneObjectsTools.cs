/*
 * Runs the scene editor's object tools: picking, selecting, dragging and rotating placed objects,
 * creating and deleting them, and arranging obstacles into a course order. Pointer input arrives
 * through the InputListener overrides. OnPressDown picks the nearest object and records its pose.
 * OnPressed applies the active tool while the same input stays on the selected object. OnReleased
 * either toggles obstacle order or records undo commands and selects. Course order lives in the
 * child order of BasicSceneLogic.ObstacleRoot: children 0 through lastOrderedIndex are ordered,
 * later children are unordered, and -1 means none is ordered. Static members reach all state
 * through the instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SceneObjectsTools : InputListener
{
    /// <summary>
    /// Which pointer action OnPressed applies; None and ObstacleOrdering leave the selected object
    /// unmoved.
    /// </summary>
    public enum ToolType
    {
        None,Rotation,Translation, ObstacleOrdering
    }

    /// <summary>
    /// Alpha units per second for the order line fade; at 3 a full fade between 0 and 1 takes about
    /// a third of a second.
    /// </summary>
    public float orderLineFadeSpeed = 3f;

    /// <summary>
    /// GetGroundPosition compares collider layers against this number to find ground hits.
    /// </summary>
    public const int GROUND_LAYER = 31;
    /// <summary>
    /// Set in Awake; the static methods read and change their state through it, so they need this
    /// component to have awoken first.
    /// </summary>
    static SceneObjectsTools instance;

    ToolType currentTool;
    public ToolType CurrentActiveTool
    {
        get
        {
            return currentTool;
        }
    }
    public SceneEditorObject CurrentSelected
    {
        get;
        private set;
    }

    public InputListenersBehaviour listenerHandler;
    public EditorObjectSelectedMenu toolsUI;
    public EditorObjectsList objectsList;
    public LayerMask groundPositioningLayer;
    public int sceneObjectsLayer;
    public LineRenderer obstacleOrderLine;
    public SceneEditorObject sceneObjectTemplate;

    /// <summary>
    /// Id of the input that owns the current press, or -1 when none does; only that id drives
    /// OnPressed and OnReleased.
    /// </summary>
    int currentValidInputID;
    /// <summary>
    /// Object position minus the ground hit point at press time, so a drag keeps the grab point
    /// under the pointer instead of snapping the object's origin to it.
    /// </summary>
    Vector3 movementToolPressOffset;
    /// <summary>
    /// Object hit by the current press; tools act only while this equals CurrentSelected.
    /// </summary>
    SceneEditorObject currentPressed;

    /// <summary>
    /// Sibling index of the last ordered child under ObstacleRoot; -1 when nothing is ordered.
    /// </summary>
    int lastOrderedIndex = -1;
    public int LastOrderedObstacleIndex
    {
        get
        {
            return lastOrderedIndex;
        }
    }
    public bool IsOrderingObstacles
    {
        get;
        private set;
    }

    /// <summary>
    /// Set when ordering mode changes; Update animates the line alpha until it reaches its target
    /// and then clears this flag.
    /// </summary>
    bool fadeOrderLine;
    float currentFadeValue;
    GradientAlphaKey[] alphaKeys;
    GradientColorKey[]colorKeys;
    Gradient selectionGradient;
    Gradient orderLineGradient;

    #region Delegated Tools

    /// <summary>
    /// Pose before the current drag, restored by CancelInput and passed to the undo commands in
    /// OnReleased.
    /// </summary>
    Vector3 preTranslatePosition;
    /// <summary>
    /// Pointer position from the previous step of a rotation drag, used to measure the screen-space
    /// angle swept since then.
    /// </summary>
    Vector3 previousPressScreenPosition;

    Quaternion preRotateRotation;

    #endregion


    /// <summary>
    /// The single alpha key starts fully opaque. selectionGradient keeps that opaque copy of the
    /// line's colors for tinting markers, while orderLineGradient is rewritten on every fade step.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // Runs before each editor command; OnDestroy clears the callback again.
        EditorCommands.OnPreCommandCallback = OnPreCommandCallback;
        currentValidInputID = -1;
        alphaKeys = new GradientAlphaKey[1];
        colorKeys = obstacleOrderLine.colorGradient.colorKeys;
        alphaKeys[0].alpha = 1;

        orderLineGradient = new Gradient();
        selectionGradient = new Gradient();
        selectionGradient.SetKeys(colorKeys, alphaKeys);
        orderLineGradient.SetKeys(colorKeys, alphaKeys);
    }

    void OnPreCommandCallback()
    {
        listenerHandler.CancelLocker(this);
    }

    void AssetCreated(EditorObjectAsset asset)
    {
    }

    /// <summary>
    /// Takes the saved order from the current course data if there is any. When a PlayerSpawn
    /// exists, its editor object is moved to the first child, and the order is widened to at least
    /// index 0 so the spawn counts as ordered.
    /// </summary>
    void Start()
    {
        PlayerSpawn spawn = FindObjectOfType<PlayerSpawn>();
        if (BasicSceneLogic.CurrentCourseData != null)
        {
            lastOrderedIndex = BasicSceneLogic.CurrentCourseData.LastOrderedObstacleIndex;
        }
        if(spawn != null)
        {
            spawn.GetComponentInParent<SceneEditorObject>().transform.SetSiblingIndex(0);
            if(lastOrderedIndex < 0)
            {
                lastOrderedIndex = 0;
            }
        }
    }

    private void OnDestroy()
    {
        EditorCommands.OnPreCommandCallback = null;
        StopAllCoroutines();
    }
    /// <summary>
    /// Does nothing unless fadeOrderLine is set. Example at speed 3 and 60 frames per second: alpha
    /// moves by 0.05 per frame, so a fade from 0 to 1 finishes after 20 frames.
    /// </summary>
    private void Update()
    {
        if (fadeOrderLine)
        {
            if (IsOrderingObstacles)
            {
                // A fade-in activates the line at its start so it shows while alpha rises; a
                // fade-out deactivates it only once alpha reaches 0.
                if (!obstacleOrderLine.gameObject.activeSelf)
                {
                    obstacleOrderLine.gameObject.SetActive(true);
                }
                currentFadeValue = Mathf.MoveTowards(currentFadeValue, 1, orderLineFadeSpeed * Time.deltaTime);
                if (Mathf.Approximately(currentFadeValue,1))
                {
                    currentFadeValue = 1;
                    fadeOrderLine = false;
                }
            }
            else
            {
                currentFadeValue = Mathf.MoveTowards(currentFadeValue, 0, orderLineFadeSpeed * Time.deltaTime);
                if(Mathf.Approximately(currentFadeValue,0))
                {
                    currentFadeValue = 0;
                    fadeOrderLine = false;
                    obstacleOrderLine.gameObject.SetActive(false);
                }
            }

            // The gradient has one alpha key, so the whole line takes this alpha uniformly.
            alphaKeys[0].alpha = currentFadeValue;
            alphaKeys[0].time = 0;
            orderLineGradient.SetKeys(colorKeys, alphaKeys);
            obstacleOrderLine.colorGradient = orderLineGradient;
        }
    }

    /// <summary>
    /// Turns the selected object about its local y axis by the signed angle the pointer swept
    /// around the object's screen position since the previous step. Example: the object is at
    /// (100,100), the previous pointer at (200,100) and the current one at (100,200). The normals
    /// are (-1,0,0) and (0,-1,0), the cross with back is (0,1,0), and its dot with the current
    /// normal is -1, so the yaw changes by -90 degrees.
    /// </summary>
    void RotationToolUpdate(InputData input)
    {
        Vector3 rotScreenPos = Camera.main.WorldToScreenPoint(CurrentSelected.transform.position);
        // Drops the depth that WorldToScreenPoint stores in z, so only the screen-plane offset is
        // measured.
        rotScreenPos.z = 0;

        Vector3 currentNormal = (rotScreenPos - input.ScreenPosition).normalized;
        Vector3 previousNormal = (rotScreenPos - previousPressScreenPosition).normalized;
        Vector3 normalCross = Vector3.Cross(Vector3.back, previousNormal);
        // Mathf.Sign returns 1 for zero, so a pointer lying exactly on the previous direction
        // counts as positive.
        float direction = Mathf.Sign(Vector3.Dot(normalCross, currentNormal)); // 1 = right, -1 = left
        float angle = Vector3.Angle(previousNormal, currentNormal) * direction;
        UnityEngine.Debug.Log(angle);

        Vector3 rot = CurrentSelected.transform.localEulerAngles;
        CurrentSelected.transform.localRotation = Quaternion.Euler(rot.x, rot.y + angle, rot.z);
    }
    /// <summary>
    /// Moves the selected object to the ground point under the pointer plus the press offset; with
    /// no ground hit this step, the object stays where it is.
    /// </summary>
    void TranslationToolUpdate(InputData input)
    {
        Vector3 hitPos;
        if(GetGroundPosition(input.SceneHits, out hitPos))
        {
            CurrentSelected.transform.position = hitPos + movementToolPressOffset;
        }
    }

    /// <summary>
    /// Rebuilds the order line through the ordered children and recolors their markers. Each
    /// marker's color is selectionGradient evaluated at its cumulative path distance divided by the
    /// total length. Example: ordered children spaced 3 and then 1 apart give a total of 4, so
    /// child 1 gets Evaluate(0.75) and child 2 gets Evaluate(1).
    /// </summary>
    void UpdateObstacleOrderVisualization()
    {
        if(instance.lastOrderedIndex > -1)
        {
            // The line gets one point per ordered child, so lastOrderedIndex 2 means three points.
            if(instance.lastOrderedIndex + 1 != obstacleOrderLine.positionCount)
            {
                obstacleOrderLine.positionCount = instance.lastOrderedIndex + 1;
            }
            for (int i = 0; i <= instance.lastOrderedIndex; i++)
            {
                obstacleOrderLine.SetPosition(i, BasicSceneLogic.ObstacleRoot.transform.GetChild(i).transform.position);
            }

            float totalDist = 0;

            for (int i = 1; i <= instance.lastOrderedIndex; i++)
            {
                obstacleOrderLine.SetPosition(i, BasicSceneLogic.ObstacleRoot.transform.GetChild(i).transform.position);

                Transform lastT = BasicSceneLogic.ObstacleRoot.transform.GetChild(i);
                Transform prevT = BasicSceneLogic.ObstacleRoot.transform.GetChild(i-1);

                totalDist += (lastT.transform.position - prevT.transform.position).magnitude;
            }

            float currentDist = 0;
            SceneEditorObject firstObj = BasicSceneLogic.ObstacleRoot.transform.GetChild(0).GetComponent<SceneEditorObject>();
            firstObj.MarkerManager.SelectedMarkerFader.SetColor(Color.white);
            firstObj.MarkerManager.SetSelectedColor(selectionGradient.Evaluate(0));
            firstObj.MarkerManager.SetOrderNumberMarker(0, true);
            firstObj.transform.SetSiblingIndex(0);
            // With only one ordered child this loop does not run, so no division by totalDist
            // takes place.
            for (int i = 1; i <= instance.lastOrderedIndex; i++)
            {
                SceneEditorObject current = BasicSceneLogic.ObstacleRoot.transform.GetChild(i).GetComponent<SceneEditorObject>();
                SceneEditorObject prev = BasicSceneLogic.ObstacleRoot.transform.GetChild(i-1).GetComponent<SceneEditorObject>();
                
                current.MarkerManager.SetOrderNumberMarker(i, true);

                currentDist += (current.transform.position - prev.transform.position).magnitude;

                
                current.MarkerManager.SelectedMarkerFader.SetColor(Color.white);
                current.MarkerManager.SetSelectedColor(selectionGradient.Evaluate(currentDist/totalDist));
            }
        }
        else
        {
            // With nothing ordered, the line is emptied.
            obstacleOrderLine.positionCount = 0;
        }
    }

    /// <summary>
    /// Returns the first hit on GROUND_LAYER in array order, which need not be the nearest one;
    /// without such a hit, hitPos is zero and the result is false.
    /// </summary>
    bool GetGroundPosition(RaycastHit[] rHits, out Vector3 hitPos)
    {
        foreach(RaycastHit hit in rHits)
        {
            if(hit.collider.gameObject.layer == GROUND_LAYER)
            {
                hitPos = hit.point;
                return true;
            }
        }
        hitPos = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Returns the nearest hit by distance whose collider is on sceneObjectsLayer and carries a
    /// SceneEditorObject on its own object; returns null when no hit qualifies.
    /// </summary>
    SceneEditorObject GetWorldObject(RaycastHit[] rHits)
    {
        SceneEditorObject hit = null;
        float dist = 0;
        foreach(RaycastHit r in rHits)
        {
            if(r.collider.gameObject.layer == sceneObjectsLayer)
            {
                SceneEditorObject obj = r.collider.GetComponent<SceneEditorObject>();
                if(obj != null)
                {
                    if (hit != null)
                    {
                        if (r.distance < dist)
                        {
                            dist = r.distance;
                            hit = obj;
                        }
                    }
                    else
                    {
                        dist = r.distance;
                        hit = obj;
                    }
                }
            }
        }
        return hit;
    }


    /// <summary>
    /// Always returns false, so other listeners still receive the press. The grab offset and screen
    /// position are recorded only when the press lands on the object already selected, because only
    /// that object can be dragged.
    /// </summary>
    public override bool OnPressDown(InputData input)
    {
        if (!input.IsOnUI)
        {
            SceneEditorObject hit = GetWorldObject(input.SceneHits);
            if(hit != null)
            {
                // A second input pressing while the first holds the press keeps the earlier
                // pre-drag pose but takes over currentValidInputID.
                if (currentValidInputID < 0) //Pre update selected item only if no other input is currently using it
                {
                    preRotateRotation = hit.transform.rotation;
                    preTranslatePosition = hit.transform.position;
                }
                currentValidInputID = input.InputID;
                currentPressed = hit;
                if (hit == CurrentSelected)
                {
                    previousPressScreenPosition = input.ScreenPosition;
                    Vector3 hitPos;
                    if(GetGroundPosition(input.SceneHits, out hitPos))
                    {
                        movementToolPressOffset = hit.transform.position - hitPos;
                    }
                    else
                    {
                        // Without ground under the pointer the offset is zero, so the first ground
                        // hit in a later drag puts the object's origin at that point.
                        movementToolPressOffset.x = 0;
                        movementToolPressOffset.y = 0;
                        movementToolPressOffset.z = 0;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only when a rotation or translation step ran for the owning input on the
    /// selected object; None and ObstacleOrdering return before previousPressScreenPosition is
    /// updated.
    /// </summary>
    public override bool OnPressed(InputData input)
    {
        if (input.InputID == currentValidInputID && CurrentSelected != null && currentPressed == CurrentSelected)
        {
            switch(currentTool)
            {
                case ToolType.None:
                {
                    return false;
                }
                case ToolType.Rotation:
                {
                    RotationToolUpdate(input);
                    break;
                }
                case ToolType.Translation:
                {
                    TranslationToolUpdate(input);
                    break;
                }
                case ToolType.ObstacleOrdering:
                {
                    return false;
                }
            }
            previousPressScreenPosition = input.ScreenPosition;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles only the owning input and clears that ownership at once, so a later press starts
    /// fresh.
    /// </summary>
    public override bool OnReleased(InputData input)
    {
        if (input.InputID == currentValidInputID)
        {
            SceneEditorObject hit = GetWorldObject(input.SceneHits);
            currentValidInputID = -1;
            if (IsOrderingObstacles)
            {
                // The spawn is excluded, so it keeps index 0. A click on an unordered obstacle
                // appends it after the last ordered one; a click on an ordered one removes it from
                // the order.
                if(hit != null && !(hit.MyAsset is PlayerSpawn))
                {
                    if(hit.transform.GetSiblingIndex() > lastOrderedIndex)
                    {
                        SetOrdered(hit, lastOrderedIndex + 1, true);
                    }
                    else
                    {
                        SetUnordered(hit, -1, true);
                    }
                }
            }
            else
            {
                if(CurrentSelected != null)
                {
                    // Undo commands are added only when the pose changed during this press on the
                    // selected object, and they carry the pose from before the press.
                    if(CurrentActiveTool == ToolType.Translation && (CurrentSelected.transform.position != preTranslatePosition) && CurrentSelected == currentPressed)
                    {
                        EditorCommands.AddCommand(new TranslationCommand(CurrentSelected.gameObject, preTranslatePosition));
                    }
                    if(CurrentActiveTool == ToolType.Rotation && (CurrentSelected.transform.rotation != preRotateRotation) && CurrentSelected == currentPressed)
                    {
                        EditorCommands.AddCommand(new RotationCommand(CurrentSelected.gameObject, preRotateRotation));
                    }
                }
                
                // Selection happens only when the release still hits the pressed object, so
                // dragging off an object does not select it.
                if (currentPressed != null && hit == currentPressed)
                {
                    SelectSceneObj(currentPressed);
                }
            }
            currentPressed = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restores both the rotation and the position for either tool, since both pre-drag values are
    /// kept, then drops ownership of the press.
    /// </summary>
    public override void CancelInput()
    {
        if(currentTool == ToolType.Rotation || currentTool == ToolType.Translation)
        {
            if (CurrentSelected != null && currentPressed == CurrentSelected)
            {
                CurrentSelected.transform.rotation = preRotateRotation;
                CurrentSelected.transform.position = preTranslatePosition;
            }
        }
        currentValidInputID = -1;
        currentPressed = null;
    }

    /// <summary>
    /// Clears press ownership without touching the object's pose, unlike CancelInput.
    /// </summary>
    public void ResetForceSelection()
    {
        currentValidInputID = -1;
        currentPressed = null;
    }

    /// <summary>
    /// Searches all descendants of ObstacleRoot, not only its direct children.
    /// </summary>
    public bool HasPlayerSpawn()
    {
        SceneEditorObject[] sceneObjs = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
        foreach(SceneEditorObject obj in sceneObjs)
        {
            if(obj.MyAsset is PlayerSpawn)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Turns off the previous selection's marker and list entry. For a different non-null object,
    /// it then records that object's pose as the new pre-drag state, updates the list and tools UI,
    /// sets the marker color without animation and reapplies the active tool's marker. Selecting
    /// the object already selected changes nothing; passing null clears the selection.
    /// </summary>
    public void SelectSceneObj(SceneEditorObject sceneObject)
    {
        if(CurrentSelected != null && CurrentSelected != sceneObject)
        {
            CurrentSelected.MarkerManager.SetSelected(false, true);
            objectsList.SetSelected(CurrentSelected.MyAsset, false);
            if(sceneObject == null)
            {
                toolsUI.SetTarget(null);
            }
        }
        if(sceneObject != null && CurrentSelected != sceneObject)
        {
            preRotateRotation = sceneObject.transform.rotation;
            preTranslatePosition = sceneObject.transform.position;

            CurrentSelected = sceneObject;
            objectsList.SetSelected(sceneObject.MyAsset, true);
            toolsUI.SetTarget(sceneObject);
            sceneObject.MarkerManager.SetSelectedColor(sceneObject.MarkerManager.SelectedMarkerDefaulColor, false);
            SetTool(CurrentActiveTool);
        }
        CurrentSelected = sceneObject;
    }

    /// <summary>
    /// Feeds the input to OnPressed and discards whether it was handled.
    /// </summary>
    public void OverrideOnPress(InputData input)
    {
        OnPressed(input);
    }

    /// <summary>
    /// Claims the given input and marks the object as pressed, so the next OnPressed calls drag it
    /// at once. With a zero offset, the object's origin goes to the ground point under the pointer.
    /// </summary>
    public void ForceSelectSceneObj(SceneEditorObject sceneObj, InputData input)
    {
        currentValidInputID = input.InputID;
        currentPressed = sceneObj;
        movementToolPressOffset = Vector3.zero;
        SelectSceneObj(sceneObj);
    }

    public void EnableTranslationTool()
    {
        SetTool(ToolType.Translation);
    }

    public void EnableRotationTool()
    {
        SetTool(ToolType.Rotation);
    }

    public void DisableTool()
    {
        SetTool(ToolType.None);
    }

    /// <summary>
    /// The group command is built before any deletion, so it sees the objects still in place and
    /// the current lastOrderedIndex. Deleting from the last index down, each removed object that
    /// lies within the ordered block lowers lastOrderedIndex by one.
    /// </summary>
    public void DeleteAll()
    {
        SceneEditorObject[] sceneObjs = BasicSceneLogic.ObstacleRoot.GetComponentsInChildren<SceneEditorObject>();
        CommandBase toDelete = new GroupCreateDeleteCommand(sceneObjs, lastOrderedIndex, true);
        for(int i = sceneObjs.Length - 1; i > -1; i--)
        {
            DeleteSceneObj(sceneObjs[i]);
        }
        
        EditorCommands.AddCommand(toDelete);
    }

    public void DeleteCurrentSelected()
    {
        if(CurrentSelected != null)
        {
            DeleteSceneObj(CurrentSelected, true);
        }
    }

    /// <summary>
    /// Moves the object to the given index, or to the end of the ordered block, then shrinks the
    /// block by one so the object becomes the first unordered child. Example: with lastOrderedIndex
    /// 3, unordering child 1 moves it to 3, children 2 and 3 shift down to 1 and 2, and
    /// lastOrderedIndex becomes 2. The undo command gets the index the object had before.
    /// </summary>
    public static void SetUnordered(SceneEditorObject sceneObject, int index = -1, bool createCommand = false)
    {
        int prevIndex = sceneObject.transform.GetSiblingIndex();
        if(index > -1)
        {
            sceneObject.transform.SetSiblingIndex(index);
        }
        else
        {
            sceneObject.transform.SetSiblingIndex(instance.lastOrderedIndex);
        }
        sceneObject.MarkerManager.SetSelected(false, true);
        sceneObject.MarkerManager.SetOrderNumberMarker(false);
        instance.lastOrderedIndex--;
        instance.UpdateObstacleOrderVisualization();
        if(createCommand)
        {
            EditorCommands.AddCommand(new SetOrderCommand(sceneObject.gameObject, prevIndex, false));
        }
    }

    /// <summary>
    /// Grows the ordered block by one and moves the object to index. OnReleased passes
    /// lastOrderedIndex + 1, so with lastOrderedIndex 2 an obstacle at sibling 5 moves to 3 and
    /// becomes the last ordered one.
    /// </summary>
    public static void SetOrdered(SceneEditorObject sceneObject, int index, bool createCommand = false)
    {
        int prevIndex = sceneObject.transform.GetSiblingIndex();
        instance.lastOrderedIndex++;
        sceneObject.transform.SetSiblingIndex(index);
        sceneObject.MarkerManager.SetSelected(true, true);
        sceneObject.MarkerManager.SetOrderNumberMarker(true);
        instance.UpdateObstacleOrderVisualization();
        if(createCommand)
        {
            EditorCommands.AddCommand(new SetOrderCommand(sceneObject.gameObject, prevIndex, true));
        }
    }

    /// <summary>
    /// Removes an object from the scene now and destroys it one frame later. Detaching it from
    /// ObstacleRoot right away drops it from the child indices, so the ordered block shrinks by one
    /// when the object lay inside it, and later index loops skip it.
    /// </summary>
    public static void DeleteSceneObj(SceneEditorObject sceneObj, bool createCommand = false)
    {
        CommandBase deletCommand = null;
        if(createCommand)
        {
            // Order membership is read while the object is still a child and its sibling index
            // still counts.
            bool wasOrdered = sceneObj.transform.GetSiblingIndex() <= instance.lastOrderedIndex;
            // The command keeps the current pose: a drag in progress has been cancelled back to its
            // start by then, and the pose from the last press is stale once a step moved the object.
            deletCommand = new CreateDeleteCommand(sceneObj.gameObject, sceneObj.MyAsset, wasOrdered, true);
        }

        if(sceneObj.transform.GetSiblingIndex() <= instance.lastOrderedIndex)
        {
            instance.lastOrderedIndex--;
        }

        if(instance.CurrentSelected != null && instance.CurrentSelected == sceneObj)
        {
            instance.CurrentSelected = null;
            instance.toolsUI.SetTarget(null);
        }
        sceneObj.transform.SetParent(null);
        instance.objectsList.SetSelected(sceneObj.MyAsset, false);
        // Placed far from the scene for the frame in which it still exists.
        sceneObj.transform.position = new Vector3(-1000,-1000);
        instance.StartCoroutine(instance.DelayedDestroy(sceneObj.gameObject));
        if(createCommand)
        {
            EditorCommands.AddCommand(deletCommand);
        }
    }

    /// <summary>
    /// Yields once, so the destruction happens on the frame after the call.
    /// </summary>
    IEnumerator DelayedDestroy(GameObject toDestroy)
    {
        yield return null;
        DestroyImmediate(toDestroy);
    }

    /// <summary>
    /// Instantiates the template under ObstacleRoot at the given pose and loads the asset into it.
    /// A PlayerSpawn goes first and extends the ordered block. Another asset moves to siblingIndex
    /// when one is given, and extends the block when isOrdered is set. Otherwise it stays the last
    /// child, outside the ordered block.
    /// </summary>
    public static SceneEditorObject CreateSceneObject(EditorObjectAsset asset, Vector3 position, Quaternion rotation, int siblingIndex = -1, bool isOrdered = false, bool createCommand = false)
    {
        SceneEditorObject newObstacle = Instantiate(instance.sceneObjectTemplate);
        newObstacle.transform.SetParent(BasicSceneLogic.ObstacleRoot.transform, true);
        newObstacle.transform.position = position;
        newObstacle.transform.rotation = rotation;

        newObstacle.MyAsset = asset;
        newObstacle.LoadAsset();
        if(asset is PlayerSpawn)
        {
            newObstacle.transform.SetSiblingIndex(0);
            instance.lastOrderedIndex++; //Playerspawn is always ordered
        }
        else if(siblingIndex > -1)
        {
            newObstacle.transform.SetSiblingIndex(siblingIndex);
            //Set Ordered
            if (isOrdered)
            {
                instance.lastOrderedIndex++;
            }
        }
        if(createCommand)
        {
            EditorCommands.AddCommand(new CreateDeleteCommand(newObstacle.gameObject, newObstacle.MyAsset, false, true));
        }
        return newObstacle;
    }

    /// <summary>
    /// SelectSceneObj(null) clears the tools UI only when something was selected; this call also
    /// covers the case where nothing was.
    /// </summary>
    public void DeselectCurrentSelected()
    {
        SelectSceneObj(null);
        toolsUI.SetTarget(null);
    }

    /// <summary>
    /// Records the tool even with no selection, so SelectSceneObj reapplies it to the next selected
    /// object; with a selection, the matching marker is shown.
    /// </summary>
    public void SetTool(ToolType type)
    {
        currentTool = type;
        if(CurrentSelected != null)
        {
            switch(type)
            {
                case ToolType.None:
                {
                    CurrentSelected.MarkerManager.SetSelected(true, true);
                    break;
                }
                case ToolType.Rotation:
                {
                    CurrentSelected.MarkerManager.SetRotationMarker(true);
                    break;
                }
                case ToolType.Translation:
                {
                    CurrentSelected.MarkerManager.SetMovementMarker(true);
                    break;
                }
                case ToolType.ObstacleOrdering:
                {
                    CurrentSelected.MarkerManager.SetSelected(false, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Switches ordering mode and starts the order line fade in Update. Entering hides the tools UI
    /// and shows the marker of every ordered obstacle before drawing the line. Leaving restores the
    /// selected object's tools UI and marker color, and hides the other ordered markers.
    /// </summary>
    public static void SetObstacleOrderingMode(bool val)
    {
        instance.IsOrderingObstacles = val;
        if (instance.currentPressed != null)
        {
            // A press begun in the other mode then cannot finish as a selection or an order toggle
            // in this one.
            instance.currentPressed = null;
        }
        instance.fadeOrderLine = true;
        if (val)
        {
            if (instance.CurrentSelected != null)
            {
                instance.SetTool(ToolType.ObstacleOrdering);
                instance.toolsUI.SetTarget(null);
            }
            for(int i = 0; i <= instance.lastOrderedIndex; i++)
            {
                SceneEditorObject obj = BasicSceneLogic.ObstacleRoot.transform.GetChild(i).GetComponent<SceneEditorObject>();
                obj.MarkerManager.SetSelected(true);
            }
            instance.UpdateObstacleOrderVisualization();
        }
        else
        {
            if (instance.CurrentSelected != null)
            {
                instance.SetTool(ToolType.None);
                instance.CurrentSelected.MarkerManager.SetSelectedColor(instance.CurrentSelected.MarkerManager.SelectedMarkerDefaulColor, false);
                instance.toolsUI.SetTarget(instance.CurrentSelected);
            }
            for(int i = 0; i <= instance.lastOrderedIndex; i++)
            {
                SceneEditorObject obj = BasicSceneLogic.ObstacleRoot.transform.GetChild(i).GetComponent<SceneEditorObject>();
                if(obj != instance.CurrentSelected)
                {
                    obj.MarkerManager.SetSelected(false, true);
                }
            }
        }
    }
}
