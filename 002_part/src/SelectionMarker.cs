/*
 * Drives the marker sprites around one scene editor object. A selection sprite eases its color
 * toward a target, and faders for the movement, rotation, order number and direction markers are
 * switched by the Set methods. SceneObjectsTools calls these to show selection, the active tool
 * and the course order.
 */
using UnityEngine;

public class SelectionMarker : MonoBehaviour
{
    public float SelectedMarkerColorChangeSpeed = 5;
    public Color SelectedMarkerDefaulColor;
    public SpriteRenderer SelectedMarkerSpriteRenderer;
    public RendererFader SelectedMarkerFader;
    public RendererFader MovementMarker;
    public RendererFader RotationMarker;
    public RendererFader orderNumberMarker;
    public RendererFader directionMarker;
    public TextMesh orderNumberMarkerText;

    /// <summary>
    /// Last value passed to SetSelected, restored when the rotation or movement marker is turned
    /// off.
    /// </summary>
    bool selected;
    Color wishedSelectedColor;

    private void Awake()
    {
        wishedSelectedColor = SelectedMarkerDefaulColor;
        SelectedMarkerSpriteRenderer.color = wishedSelectedColor;
    }

    /// <summary>
    /// Moves each RGB channel toward the target by SelectedMarkerColorChangeSpeed per second and
    /// leaves alpha alone; at 5 per second, a channel 0.5 away arrives after 0.1 seconds. Once all
    /// three channels match, it snaps them and disables the component, so Update stops until
    /// SetSelectedColor enables it again.
    /// </summary>
    void Update()
    {
        Color currentColor = SelectedMarkerSpriteRenderer.color;
        bool sameColor = Mathf.Approximately(wishedSelectedColor.r, currentColor.r) && Mathf.Approximately(wishedSelectedColor.g, currentColor.g) && Mathf.Approximately(wishedSelectedColor.b, currentColor.b);
        if(sameColor)
        {
            SelectedMarkerSpriteRenderer.color = currentColor = new Color(wishedSelectedColor.r, wishedSelectedColor.g, wishedSelectedColor.b, currentColor.a);
            enabled = false;
        }
        else
        {
            float delta = SelectedMarkerColorChangeSpeed * Time.deltaTime;
            currentColor.r = Mathf.MoveTowards(currentColor.r, wishedSelectedColor.r, delta);
            currentColor.g = Mathf.MoveTowards(currentColor.g, wishedSelectedColor.g, delta);
            currentColor.b = Mathf.MoveTowards(currentColor.b, wishedSelectedColor.b, delta);
            SelectedMarkerSpriteRenderer.color = currentColor;
        }
    }

    /// <summary>
    /// With animate false the color is applied at once, and Update finds it matched and disables
    /// itself on the next frame.
    /// </summary>
    public void SetSelectedColor(Color color, bool animate = true)
    {
        wishedSelectedColor = color;
        enabled = true;
        if(!animate)
        {
            SelectedMarkerSpriteRenderer.color = color;
        }
    }

    /// <summary>
    /// Hides the tool and order number markers whatever val is.
    /// </summary>
    public void SetSelected(bool val, bool directionMarkerVal = true)
    {
        SelectedMarkerFader.SetFade(val);
        MovementMarker.SetFade(false);
        RotationMarker.SetFade(false);
        orderNumberMarker.SetFade(false);
        directionMarker.SetFade(directionMarkerVal);
        selected = val;
    }

    public void SetRotationMarker(bool val)
    {
        if(val)
        {
            SelectedMarkerFader.SetFade(false);
            MovementMarker.SetFade(false);
            RotationMarker.SetFade(true);
            orderNumberMarker.SetFade(false);
            directionMarker.SetFade(true);
        }
        else
        {
            SetSelected(selected);
        }
    }

    public void SetMovementMarker(bool val)
    {
        if(val)
        {
            SelectedMarkerFader.SetFade(false);
            MovementMarker.SetFade(true);
            RotationMarker.SetFade(false);
            orderNumberMarker.SetFade(false);
            directionMarker.SetFade(false);
        }
        else
        {
            SetSelected(selected);
        }
    }

    /// <summary>
    /// Showing an order number also hides the direction marker.
    /// </summary>
    public void SetOrderNumberMarker(int number, bool val)
    {
        orderNumberMarker.SetFade(val);
        directionMarker.SetFade(false);
        orderNumberMarkerText.text = number.ToString();
    }

    public void SetOrderNumberMarker(bool val)
    {
        orderNumberMarker.SetFade(val);
        directionMarker.SetFade(false);
    }
}
