/// <summary>
/// Base of undoable commands; IsValidSaveState flags the command that was current at the last save.
/// </summary>
public abstract class Command
{
  public bool IsValidSaveState = false;
}
