// Stand-in for UnityEngine.UI: graphics (Text, Image) without a renderer, Selectable/Button/Scrollbar/
// InputField, a ScrollRect that really moves its content, and layout groups as plain holders. Own code,
// no Unity source.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI graphics; adding one turns the object's Transform into a RectTransform.</summary>
    public abstract class Graphic : Behaviour
    {
        Color graphicColor = Color.white;
        bool isRaycastTarget = true;
        [NonSerialized] Color fadeColor = Color.white;

        internal override bool WantsRectTransform
        {
            get { return true; }
        }

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public virtual bool raycastTarget
        {
            get { return isRaycastTarget; }
            set { isRaycastTarget = value; }
        }

        /// <summary>The colour the last CrossFadeColor faded the canvas renderer to (white at first); color is untouched. // host hook</summary>
        public Color crossFadeColor // host hook
        {
            get { return fadeColor; }
        }

        /// <summary>No renderer: the fade completes at once on the canvas renderer colour (alpha kept unless useAlpha).</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            fadeColor = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, fadeColor.a);
        }
    }

    public class Text : Graphic
    {
        string textValue = "";
        Font textFont;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public Font font
        {
            get { return textFont; }
            set { textFont = value; }
        }
    }

    public class Image : Graphic
    {
        Sprite imageSprite;

        public Sprite sprite
        {
            get { return imageSprite; }
            set { imageSprite = value; }
        }

    }

    public class Selectable : Behaviour
    {
        bool isInteractable = true;
        Graphic target;

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        /// <summary>The graphic the selectable tints: when not set, the Graphic on the same object.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (target == null && owner != null)
                {
                    // Looked up on first read here; Unity fills targetGraphic only when the
                    // component is added in the editor, so at run time it stays null there unless
                    // assigned.
                    target = GetComponent<Graphic>();
                }
                return target;
            }
            set { target = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { target = value; }
        }
    }

    /// <summary>
    /// Nothing here handles pointer clicks or submit, so onClick runs only when invoked directly;
    /// Unity's Button invokes it on a click while interactable.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }
    }

    public class Scrollbar : Selectable
    {
        float barSize = 0.2f;
        float barValue;

        public float size
        {
            get { return barSize; }
            set { barSize = Mathf.Clamp01(value); }
        }

        public float value
        {
            get { return barValue; }
            // This stub has no onValueChanged event, so setting value notifies nothing, unlike
            // Unity's Scrollbar, which raises onValueChanged when the value changes.
            set { barValue = Mathf.Clamp01(value); }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string textValue = "";
        OnChangeEvent changed = new OnChangeEvent();

        /// <summary>Setting a different text raises onValueChanged, as typing does.</summary>
        public string text
        {
            get { return textValue; }
            set
            {
                string newText = value ?? "";
                if (newText == textValue)
                {
                    return;
                }
                textValue = newText;
                changed.Invoke(newText);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }
    }

    /// <summary>
    /// Scrolls content inside viewport. Normalized positions: 0 = content's left/bottom edge at the
    /// viewport's, 1 = right/top edge at the viewport's; 0 when content is not larger than the viewport.
    /// </summary>
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        RectTransform contentRect;
        RectTransform viewportRect;
        bool horizontalScroll = true;
        bool verticalScroll = true;
        ScrollRectEvent changed = new ScrollRectEvent();
        [NonSerialized] bool dragging;

        internal override bool WantsRectTransform
        {
            get { return true; }
        }

        public RectTransform content
        {
            get { return contentRect; }
            set { contentRect = value; }
        }

        /// <summary>The viewport; the ScrollRect's own RectTransform when none is set.</summary>
        public RectTransform viewport
        {
            get { return viewportRect != null ? viewportRect : transform as RectTransform; }
            set { viewportRect = value; }
        }

        public bool horizontal
        {
            get { return horizontalScroll; }
            set { horizontalScroll = value; }
        }

        public bool vertical
        {
            get { return verticalScroll; }
            set { verticalScroll = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                Vector2 before = Position();
                Move(0, value.x);
                Move(1, value.y);
                Changed(before);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return Normalized(0); }
            set
            {
                Vector2 before = Position();
                Move(0, value);
                Changed(before);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return Normalized(1); }
            set
            {
                Vector2 before = Position();
                Move(1, value);
                Changed(before);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragging = isActiveAndEnabled && content != null;
        }

        /// <summary>Moves the content by the pointer's delta on the allowed axes; a drag seen while disabled ends, as disabling ends it in Unity.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled)
            {
                dragging = false;
            }
            if (!dragging || content == null)
            {
                return;
            }
            Vector2 before = Position();
            Vector2 delta = eventData.delta;
            // The drag adds the raw pointer delta with no elasticity, inertia or clamp to the
            // content bounds, so content can be dragged past its edges; Unity's ScrollRect
            // defaults to elastic movement that pulls it back.
            content.anchoredPosition = content.anchoredPosition + new Vector2(horizontal ? delta.x : 0f, vertical ? delta.y : 0f);
            Changed(before);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }

        Vector2 Position()
        {
            return content != null ? (Vector2)content.position : Vector2.zero;
        }

        void Changed(Vector2 before)
        {
            Vector2 after = Position();
            if (after.x != before.x || after.y != before.y)
            {
                changed.Invoke(normalizedPosition);
            }
        }

        /// <summary>Screen-space bounds (min, max) on one axis from the world corners.</summary>
        static void Bounds(RectTransform rt, int axis, out float min, out float max)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector3 c in corners)
            {
                float v = axis == 0 ? c.x : c.y;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
        }

        float Normalized(int axis)
        {
            RectTransform view = viewport;
            if (content == null || view == null)
            {
                return 0f;
            }
            Bounds(content, axis, out float contentMin, out float contentMax);
            Bounds(view, axis, out float viewMin, out float viewMax);
            float hidden = (contentMax - contentMin) - (viewMax - viewMin);
            return hidden <= 0f ? 0f : (viewMin - contentMin) / hidden;
        }

        void Move(int axis, float value)
        {
            RectTransform view = viewport;
            if (content == null || view == null)
            {
                return;
            }
            Bounds(content, axis, out float contentMin, out float contentMax);
            Bounds(view, axis, out float viewMin, out float viewMax);
            float hidden = (contentMax - contentMin) - (viewMax - viewMin);
            if (hidden <= 0f)
            {
                return;
            }
            float shift = viewMin - value * hidden - contentMin;
            Vector3 p = content.position;
            content.position = axis == 0 ? new Vector3(p.x + shift, p.y, p.z) : new Vector3(p.x, p.y + shift, p.z);
        }
    }

    public abstract class LayoutGroup : Behaviour
    {
        internal override bool WantsRectTransform
        {
            get { return true; }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }
}
