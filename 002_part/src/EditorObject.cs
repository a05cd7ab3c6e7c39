/*
 * Links a scene object to its asset; in the editor, Save reads its pose from here.
 */
using UnityEngine;

public class EditorObject : MonoBehaviour
{
  public EditorObjectAsset MyAsset;
}
