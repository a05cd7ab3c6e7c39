/// <summary>
/// Adds the Redo and Undo pair that EditorCommands calls to replay or revert an edit.
/// </summary>
public abstract class CommandBase : Command
{
  public abstract void Redo();
  public abstract void Undo();
}
