/*
 * Extends ScrollRect to report whether the current drag has moved the content vertically by at
 * least scrolledThreshold units since the drag began.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorListScrollRekt : ScrollRect
{
    public float scrolledThreshold = 50;

    private float beginPosition;

    public bool BegunHorizontalMove
    {
        get;
        private set;
    }

    public bool ScrolledOverThreshold
    {
        get;
        private set;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        beginPosition = content.anchoredPosition.y;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if(!ScrolledOverThreshold)
        {
            // Example: content at y 200 on begin and at 260 now gives 60, which passes the default
            // threshold of 50. The flag then stays set until OnEndDrag clears it.
            if(Mathf.Abs(content.anchoredPosition.y - beginPosition) >= scrolledThreshold)
            {
                ScrolledOverThreshold = true;
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        ScrolledOverThreshold = false;
    }
}
