/*
 * Undoable editor actions: moving, rotating, creating or deleting scene objects, and changing
 * their obstacle order. Each command records a parent transform and a sibling index rather than
 * the object itself, and finds its target again with parent.GetChild on every Undo or Redo. The
 * hierarchy must therefore hold the same children in the same slots as when the command was
 * recorded. The move, rotate and create/delete commands leave obstacle order mode first; the order
 * command enters it.
 */
using UnityEngine;

public class TranslationCommand : CommandBase
{
  private Transform parent;
  private int childIndex;
  private Vector3 fromPosition;
  private Vector3 toPosition;

  /// <summary>
  /// Built after the object has moved: the current position becomes the redo target and fromPos the
  /// undo target.
  /// </summary>
  public TranslationCommand(GameObject target, Vector3 fromPos)
  {
    parent = target.transform.parent;
    fromPosition = fromPos;
    toPosition = target.transform.position;
    // The sibling index is kept instead of the GameObject so the command still resolves after a
    // delete and re-create puts a new object in the same slot.
    childIndex = target.transform.GetSiblingIndex();
  }

  public override void Redo()
  {
    EditorMain.ExitObstacleOrderMode();
    parent.GetChild(childIndex).position = toPosition;
  }

  public override void Undo()
  {
    EditorMain.ExitObstacleOrderMode();
    parent.GetChild(childIndex).position = fromPosition;
  }
}

public class RotationCommand : CommandBase
{
  private Transform parent;
  private int childIndex;
  private Quaternion fromRotation;
  private Quaternion toRotation;

  /// <summary>
  /// Same scheme as TranslationCommand: the rotation read now is the redo value and fromRot is the
  /// undo value.
  /// </summary>
  public RotationCommand(GameObject target, Quaternion fromRot)
  {
    parent = target.transform.parent;
    fromRotation = fromRot;
    toRotation = target.transform.rotation;
    childIndex = target.transform.GetSiblingIndex();
  }

  public override void Redo()
  {
    EditorMain.ExitObstacleOrderMode();
    parent.GetChild(childIndex).rotation = toRotation;
  }

  public override void Undo()
  {
    EditorMain.ExitObstacleOrderMode();
    parent.GetChild(childIndex).rotation = fromRotation;
  }
}

public class GroupCreateDeleteCommand : CommandBase
{
  private CreateDeleteCommand[] groupedCommands;
  private bool wasDeleteCommand;

  /// <summary>
  /// Wraps one CreateDeleteCommand per object so a multi-object create or delete undoes in one
  /// step. An object counts as ordered when its sibling index is at most lastOrderedIndex: with
  /// lastOrderedIndex 2, objects at indices 0 to 2 are ordered and one at index 4 is not.
  /// </summary>
  public GroupCreateDeleteCommand(SceneEditorObject[] sceneObjects, int lastOrderedIndex, bool deleted)
  {
    this.wasDeleteCommand = deleted;
    
    this.groupedCommands = new CreateDeleteCommand[sceneObjects.Length];

    for (int i = 0; i < sceneObjects.Length; ++i)
    {
      SceneEditorObject obj = sceneObjects[i];
      this.groupedCommands[i] = new CreateDeleteCommand(obj.gameObject, obj.MyAsset, obj.transform.GetSiblingIndex() <= lastOrderedIndex, deleted);
    }
  }

  public override void Redo()
  {
    // Deletes run from the last entry to the first and re-creates from the first to the last. When
    // the array is in ascending sibling order, each recorded index then still points at its own
    // slot as children are removed or inserted.
    if (wasDeleteCommand)
    {
      for (int i = groupedCommands.Length - 1; i >=0 ; --i)
        groupedCommands[i].Redo();
    }
    else
    {
      for (int i = 0; i < groupedCommands.Length; ++i)
        groupedCommands[i].Redo();
    }
  }

  public override void Undo()
  {
    if (wasDeleteCommand)
    {
      for (int i = 0; i < groupedCommands.Length; ++i)
        groupedCommands[i].Undo();
    }
    else
    {
      // Undoing a create removes the objects in reverse for the same reason.
      for (int i = groupedCommands.Length - 1; i >= 0; --i)
        groupedCommands[i].Undo();
    }
  }
}

public class CreateDeleteCommand : CommandBase
{
  private EditorObjectAsset fromAsset;

  private Vector3 position;
  private Quaternion rotation;
  private Transform parent;
  private int childIndex;
  private bool isDeleteCommand;
  private bool isOrdered;

  /// <summary>
  /// Takes the pose from the caller rather than the transform, for when the stored pose should
  /// differ from the object's current one.
  /// </summary>
  public CreateDeleteCommand(GameObject created, Vector3 prePosition, Quaternion preRotation, EditorObjectAsset asset, bool ordered, bool deleted)
  {
    this.childIndex = created.transform.GetSiblingIndex();
    this.fromAsset = asset;
    this.position = prePosition;
    this.rotation = preRotation;
    this.parent = created.transform.parent;
    this.isDeleteCommand = deleted;
    this.isOrdered = ordered;
  }

  /// <summary>
  /// Reads the pose straight from the object's transform.
  /// </summary>
  public CreateDeleteCommand(GameObject created, EditorObjectAsset asset, bool ordered, bool deleted)
  {
    this.childIndex = created.transform.GetSiblingIndex();
    this.fromAsset = asset;
    this.position = created.transform.position;
    this.rotation = created.transform.rotation;
    this.parent = created.transform.parent;
    this.isDeleteCommand = deleted;
    this.isOrdered = ordered;
  }

  public override void Redo()
  {
    EditorMain.ExitObstacleOrderMode();

    // Delete finds the object again by its slot; create passes childIndex so the object returns to
    // that slot with its ordered flag.
    if (isDeleteCommand)
      SceneObjectsTools.DeleteSceneObj(this.parent.GetChild(childIndex).GetComponent<SceneEditorObject>(), false);
    else
      SceneObjectsTools.CreateSceneObject(this.fromAsset, this.position, this.rotation, childIndex, isOrdered, false);
  }

  public override void Undo()
  {
    EditorMain.ExitObstacleOrderMode();

    if (isDeleteCommand)
      SceneObjectsTools.CreateSceneObject(this.fromAsset, this.position, this.rotation, childIndex, isOrdered, false);
    else
      SceneObjectsTools.DeleteSceneObj(this.parent.GetChild(childIndex).GetComponent<SceneEditorObject>(), false);
  }
}

public class SetOrderCommand : CommandBase
{
  private Transform parent;
  private int fromIndex;
  private int toIndex;
  private bool isOrderCommand;

  /// <summary>
  /// Built after the change: oldIndex is the object's slot before it, and the current sibling index
  /// is its slot after it.
  /// </summary>
  public SetOrderCommand(GameObject target, int oldIndex, bool order)
  {
    this.fromIndex = oldIndex;
    this.toIndex = target.transform.GetSiblingIndex();
    this.parent = target.transform.parent;
    this.isOrderCommand = order;
  }

  public override void Redo()
  {
    // The view switches to order mode before the change is replayed.
    EditorMain.SwitchToObstacleOrderMode();

    // Redo takes the object from its old slot and sends it to the new one. Undo takes it from the
    // new slot back to the old one, with ordered and unordered swapped.
    if (isOrderCommand)
      SceneObjectsTools.SetOrdered(this.parent.GetChild(fromIndex).GetComponent<SceneEditorObject>(), toIndex, false);
    else
      SceneObjectsTools.SetUnordered(this.parent.GetChild(fromIndex).GetComponent<SceneEditorObject>(), toIndex, false);
  }

  public override void Undo()
  {
    EditorMain.SwitchToObstacleOrderMode();

    if (isOrderCommand)
      SceneObjectsTools.SetUnordered(this.parent.GetChild(toIndex).GetComponent<SceneEditorObject>(), fromIndex, false);
    else
      SceneObjectsTools.SetOrdered(this.parent.GetChild(toIndex).GetComponent<SceneEditorObject>(), fromIndex, false);
  }
}
