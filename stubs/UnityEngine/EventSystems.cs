// Stand-in for UnityEngine.EventSystems: pointer event data, the drag handler interfaces, and an
// EventSystem whose RaycastAll finds the UI graphics under a screen point, topmost first (screen-space
// overlay: world units are screen pixels). Own code, no Unity source.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public Vector2 screenPosition;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem currentSystem;

        static EventSystem()
        {
            EngineLoop.OnReset(() => currentSystem = null);
        }

        /// <summary>The last enabled EventSystem.</summary>
        public static EventSystem current
        {
            get { return currentSystem; }
        }

        void OnEnable()
        {
            currentSystem = this;
        }

        void OnDisable()
        {
            // Disabling the current system leaves current null even while another is enabled.
            // Unity keeps the enabled systems in a list, so current moves to another one.
            if (ReferenceEquals(currentSystem, this))
            {
                currentSystem = null;
            }
        }

        /// <summary>
        /// Every enabled raycast-target graphic on a live object whose screen rectangle holds the
        /// pointer position, topmost (drawn last) first: higher canvas sortingOrder first, then
        /// later in hierarchy order. Graphics under a CanvasGroup that does not block raycasts are skipped.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<Graphic> drawn = new List<Graphic>();
            foreach (Transform root in EngineLoop.roots.ToArray())
            {
                CollectGraphics(root, drawn);
            }
            Vector2 point = eventData.position;
            Vector3[] corners = new Vector3[4];
            // Hits come straight from graphic rectangles, with no raycaster component, physics,
            // mask or raycast-filter checks, and distance is always 0.
            IEnumerable<Graphic> hits = drawn.Where(g => Hit(g, point, corners)).Reverse();
            foreach (Graphic g in hits.OrderByDescending(SortingOrder))
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    distance = 0f,
                    index = raycastResults.Count,
                    screenPosition = point,
                });
            }
        }

        static void CollectGraphics(Transform t, List<Graphic> drawn)
        {
            GameObject go = t.gameObject;
            if (!go.IsLive)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is Graphic g && !g.destroyed)
                {
                    drawn.Add(g);
                }
            }
            foreach (Transform child in t.children.ToArray())
            {
                CollectGraphics(child, drawn);
            }
        }

        static bool Hit(Graphic g, Vector2 point, Vector3[] corners)
        {
            if (!g.enabled || !g.raycastTarget || !(g.transform is RectTransform rt))
            {
                return false;
            }
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                // The walk does not stop at a group with ignoreParentGroups, as Unity's does.
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            rt.GetWorldCorners(corners);
            float xMin = corners.Min(c => c.x), xMax = corners.Max(c => c.x);
            float yMin = corners.Min(c => c.y), yMax = corners.Max(c => c.y);
            return point.x >= xMin && point.x <= xMax && point.y >= yMin && point.y <= yMax;
        }

        static int SortingOrder(Graphic g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.gameObject.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas.sortingOrder;
                }
            }
            return 0;
        }
    }
}
