// Stand-in for the Unity engine (UnityEngine.UI and UnityEngine.EventSystems): Unity is not on this
// machine, so this plain version lets the project's scripts run. Canvases are screen-space overlays:
// UI positions are screen pixels. Not a rebuild of Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;

        void Awake() => Fit();

        /// <summary>A root canvas covers the screen.</summary>
        internal void Fit()
        {
            if (transform.parent != null || !(transform is RectTransform rect)) return;
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Fires for any press, whereas Unity's Button invokes onClick only for the left button and
        /// only while it is active and interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    /// <summary>The UI under it takes the event system's clicks and drags while it is enabled.</summary>
    public class GraphicRaycaster : MonoBehaviour { }

    /// <summary>Its content follows a drag.</summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        public RectTransform content;
        Vector3 contentStart;

        public void OnBeginDrag(PointerEventData eventData) => contentStart = content.position;
        /// <summary>
        /// Moves the content freely on both axes, with none of Unity's clamping, elasticity,
        /// inertia or axis switches.
        /// </summary>
        public void OnDrag(PointerEventData eventData) => content.position = contentStart + (Vector3)(eventData.position - eventData.pressPosition);
    }

    /// <summary>Lays its active children side by side, left to right from its origin.</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        void Update()
        {
            // Recomputed every Update from the group's origin, with no padding, spacing or child
            // alignment as Unity's layout group offers.
            float x = 0;
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>())
            {
                child.localPosition = new Vector3(x + child.sizeDelta.x / 2, 0);
                x += child.sizeDelta.x;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position, pressPosition;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Turns the mouse (button 0) into clicks and drags on the UI under it.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        PointerEventData pointer;
        GameObject pressed, dragTarget;
        bool dragging;

        void OnEnable() => current = this;

        /// <summary>The UI graphics under the point, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Every enabled Graphic whose rect holds the point counts, with no raycastTarget or
            // alpha test as Unity's GraphicRaycaster makes.
            var hits = FindObjectsOfType<GraphicRaycaster>().Where(r => r.enabled)
                .SelectMany(r => r.GetComponentsInChildren<Graphic>().Select((g, i) => (order: r.GetComponent<Canvas>()?.sortingOrder ?? 0, i, g)))
                .Where(h => h.g.enabled && ((RectTransform)h.g.transform).Contains(eventData.position));
            raycastResults.AddRange(hits.OrderByDescending(h => h.order).ThenByDescending(h => h.i).Select(h => new RaycastResult { gameObject = h.g.gameObject }));
        }

        GameObject Hit(Vector2 position)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = position }, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<Behaviour>().Any(b => b is T && b.isActiveAndEnabled))
                    return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (var b in go.components.OfType<Behaviour>().Where(b => b is T && b.isActiveAndEnabled).ToList())
                call((T)(object)b);
        }

        void Update()
        {
            // Only the mouse drives events here; Unity's standalone input module also turns
            // touches into pointer events.
            Vector2 position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                pointer = new PointerEventData(this) { position = position, pressPosition = position };
                pressed = Hit(position);
                dragTarget = Handler<IDragHandler>(pressed);
                dragging = false;
            }
            else if (Input.GetMouseButton(0) && pointer != null)
            {
                pointer.position = position;
                if (!dragging && dragTarget != null && (position - pointer.pressPosition).magnitude > 10)
                {
                    dragging = true;
                    Execute<IBeginDragHandler>(dragTarget, h => h.OnBeginDrag(pointer));
                }
                if (dragging) Execute<IDragHandler>(dragTarget, h => h.OnDrag(pointer));
            }
            else if (Input.GetMouseButtonUp(0) && pointer != null)
            {
                pointer.position = position;
                if (dragging) Execute<IEndDragHandler>(dragTarget, h => h.OnEndDrag(pointer));
                else if (Handler<IPointerClickHandler>(pressed) is GameObject clicked && clicked == Handler<IPointerClickHandler>(Hit(position)))
                    Execute<IPointerClickHandler>(clicked, h => h.OnPointerClick(pointer));
                pointer = null;
            }
        }
    }
}
