/*
 * Shows or hides one scene object through IDecoration, and does nothing when no target is
 * assigned.
 */
using UnityEngine;

public class SceneDecoration : MonoBehaviour, IDecoration {

    [SerializeField]
    private GameObject targetSceneObject;

    void IDecoration.SetDecoration(bool value) {
        if(targetSceneObject != null)
            targetSceneObject.SetActive(value);
    }
}
