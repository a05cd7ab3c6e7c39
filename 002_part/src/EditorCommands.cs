/*
 * Keeps a static undo/redo history shared by the whole editor. The commands list holds the newest
 * entry first, and currentIndex counts how many front entries are undone, so
 * commands[currentIndex] is the latest applied command. Callbacks let other code react before and
 * after each change. The history is cleared when this component wakes or is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorCommands : MonoBehaviour
{
  public delegate void EditorCommandBaseDelegate();
  public static EditorCommandBaseDelegate OnPreCommandCallback;
  public static EditorCommandBaseDelegate OnCommandAddedCallback;
  public static EditorCommandBaseDelegate OnUndoCommandCallback;
  public static EditorCommandBaseDelegate OnRedoCommandCallback;
  public static EditorCommandBaseDelegate OnBeforeCommandAddedCallback;

  public static int CurrentCommandIndex
  {
    get { return currentIndex; }
  }

  public static bool CanUndo
  {
    get { return currentIndex < commands.Count; }
  }

  public static bool CanRedo
  {
    get { return currentIndex > 0; }
  }

  private static List<CommandBase> commands = new List<CommandBase>();
  private static int currentIndex = 0;

  void Awake()
  {
    commands.Clear();
    currentIndex = 0;
  }

  void OnDestroy()
  {
    commands.Clear();
    currentIndex = 0;
  }

  public void ext_Undo()
  {
    Undo();
  }

  public void ext_Redo()
  {
    Redo();
  }

  /// <summary>
  /// Returns null when the list is empty or every command is undone.
  /// </summary>
  public static Command GetCurrentCommand()
  {
    if (currentIndex > -1 && currentIndex < commands.Count)
      return commands[currentIndex];

    return null;
  }

  public static void ClearCommands()
  {
    currentIndex = 0;
    commands.Clear();
  }

  /// <summary>
  /// Adding after an undo drops the undone entries: with 4 commands and currentIndex 2, the first
  /// two go, the new one is inserted at 0 and the list holds 3.
  /// </summary>
  public static void AddCommand(CommandBase command)
  {
    if (OnBeforeCommandAddedCallback != null)
      OnBeforeCommandAddedCallback();
    
    if (currentIndex > 0)
    {
      commands.RemoveRange(0, currentIndex);
      currentIndex = 0;
    }
    
    commands.Insert(0, command);

    if (OnCommandAddedCallback != null)
      OnCommandAddedCallback();
  }

  public static void Redo()
  {
    if (currentIndex > 0)
    {
      if (OnPreCommandCallback != null)
        OnPreCommandCallback();

      currentIndex--;

      commands[currentIndex].Redo();

      if (OnRedoCommandCallback != null)
        OnRedoCommandCallback();
    }
  }

  public static void Undo()
  {
    if (currentIndex < commands.Count)
    {
      if (OnPreCommandCallback != null)
        OnPreCommandCallback();

      commands[currentIndex].Undo();
      currentIndex++;

      if (OnUndoCommandCallback != null)
        OnUndoCommandCallback();
    }
  }
}
