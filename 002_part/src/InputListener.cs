using UnityEngine;

/// <summary>
/// Receives the touches InputListenersBehaviour hands out. Returning true from OnPressDown or
/// OnPressed claims the input id: from then on only this listener gets that touch, and the other
/// listeners that saw it are cancelled.
/// </summary>
public abstract class InputListener : MonoBehaviour
{
    public abstract bool OnPressDown(InputData input);

    /// <summary>
    /// Called every frame while the touch is down, moved or not.
    /// </summary>
    public abstract bool OnPressed(InputData input);

    public abstract bool OnReleased(InputData input);

    /// <summary>
    /// Drops every press this listener is following.
    /// </summary>
    public abstract void CancelInput();
}
