/*
 * Shows a red, half-transparent marker while a scene object's trigger box overlaps other
 * colliders. Start sizes the trigger and its visual to the loaded asset's editorOverlapArea. The
 * trigger callbacks keep a running count and hide the marker when it returns to zero.
 */
using UnityEngine;

public class OverlapSensor : MonoBehaviour
{
    public BoxCollider sensorCollider;
    public Renderer myRenderer;
    public SceneEditorObject holder;
    public GameObject visualObject;


    public int OverlapCount { get; private set; }
    static Color red = new Color(1, 0, 0, 0.5f);

    void Start()
    {
        myRenderer.material.color = red;
        myRenderer.enabled = false;

        // Without a loaded asset the collider and visual keep their prefab size.
        if (holder.LoadedAsset != null)
        {
            visualObject.transform.localScale = holder.LoadedAsset.editorOverlapArea.size;
            visualObject.transform.localPosition = holder.LoadedAsset.editorOverlapArea.center;
            sensorCollider.size = holder.LoadedAsset.editorOverlapArea.size;
            sensorCollider.center = holder.LoadedAsset.editorOverlapArea.center;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        OverlapCount++;
        myRenderer.enabled = true;
    }

    private void OnTriggerExit(Collider other)
    {
        OverlapCount--;
        // Hidden only at exactly zero, so with two overlaps the marker stays until both have
        // exited.
        if (OverlapCount == 0)
            myRenderer.enabled = false;
    }
}
