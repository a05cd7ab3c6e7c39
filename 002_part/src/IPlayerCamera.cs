/// <summary>
/// Marks the camera that follows the player; nothing is called through it.
/// </summary>
public interface IPlayerCamera
{
}
