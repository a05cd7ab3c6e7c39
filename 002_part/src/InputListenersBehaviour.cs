using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Polls the touches every frame and hands each one to the enabled listeners in array order, the
/// first having the highest priority. A listener returning true claims the touch: the other
/// listeners that saw it are cancelled and only the claimer gets it afterwards. The release of an
/// unclaimed touch goes to every listener that saw it.
/// </summary>
public class InputListenersBehaviour : MonoBehaviour
{
    public InputListener[] listeners;

    /// <summary>
    /// Per touch id, the listeners still following it; a claimed touch keeps only its claimer.
    /// </summary>
    Dictionary<int, List<InputListener>> receivers = new Dictionary<int, List<InputListener>>();

    void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            InputData input = CreateInputData(touch);
            if (touch.phase == TouchPhase.Began)
            {
                List<InputListener> seen = new List<InputListener>();
                receivers[touch.fingerId] = seen;
                foreach (InputListener listener in listeners)
                {
                    if (listener.enabled)
                    {
                        seen.Add(listener);
                        if (listener.OnPressDown(input))
                        {
                            Claim(seen, listener);
                            break;
                        }
                    }
                }
                continue;
            }

            List<InputListener> followers;
            // Touches that began while this behaviour was off, or were cancelled, reach nobody.
            if (!receivers.TryGetValue(touch.fingerId, out followers))
            {
                continue;
            }
            bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            if (released)
            {
                receivers.Remove(touch.fingerId);
            }
            foreach (InputListener listener in followers.ToArray())
            {
                if (!listener.enabled)
                {
                    continue;
                }
                if (released)
                {
                    listener.OnReleased(input);
                }
                else if (listener.OnPressed(input))
                {
                    Claim(followers, listener);
                    break;
                }
            }
        }
    }

    InputData CreateInputData(Touch touch)
    {
        List<RaycastResult> uiHits = new List<RaycastResult>();
        if (EventSystem.current != null)
        {
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = touch.position }, uiHits);
        }
        Ray ray = Camera.main.ScreenPointToRay(touch.position);
        RaycastHit[] sceneHits = Physics.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        return new InputData(touch.fingerId, touch.position, uiHits, sceneHits);
    }

    void Claim(List<InputListener> seen, InputListener claimer)
    {
        foreach (InputListener listener in seen.ToArray())
        {
            if (listener != claimer)
            {
                listener.CancelInput();
            }
        }
        seen.Clear();
        seen.Add(claimer);
    }

    /// <summary>
    /// The listener stops receiving every touch it follows or claimed; those touches then reach
    /// nobody until they are lifted.
    /// </summary>
    public void CancelLocker(InputListener listener)
    {
        foreach (List<InputListener> followers in receivers.Values)
        {
            followers.Remove(listener);
        }
        listener.CancelInput();
    }

    public void CancelAllInput()
    {
        receivers.Clear();
        foreach (InputListener listener in listeners)
        {
            listener.CancelInput();
        }
    }
}
