/*
 * Base component for placeable course assets, with a playable or editor mode, overlap box, list
 * sprites and priority.
 */
using UnityEngine;

public abstract class EditorObjectAsset : MonoBehaviour
{
  public enum Mode
  {
    playable,
    editor
  }

  [HideInInspector]
  public Mode mode = Mode.playable;

  public BoxCollider editorOverlapArea;

  public Sprite assetTypeSprite;
  public Sprite assetDecoSprite;
  public Sprite assetBackgrounSprite;
  public int editorListPriority;
}
