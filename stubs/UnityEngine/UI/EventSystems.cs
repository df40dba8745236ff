// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem (current, RaycastAll over UI graphics), pointer data, handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
        public int index;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>The first enabled EventSystem (null when none); setting one puts it first, setting null forgets them all.</summary>
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { if (value == null) systems.Clear(); else { systems.Remove(value); systems.Insert(0, value); } }
        }

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        /// <summary>
        /// Every active, enabled Graphic with raycastTarget whose screen rectangle holds the point, as a
        /// screen-space overlay canvas shows it; topmost (last drawn) first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<Graphic>();
            var keys = new List<List<int>>();
            foreach (Graphic g in Graphic.Enabled())
            {
                Vector2 min, size;
                if (!g.raycastTarget || !g.IsActive() || !ScreenRect(g.rectTransform, out min, out size)) continue;
                Vector2 p = eventData.position;
                if (p.x < min.x || p.y < min.y || p.x > min.x + size.x || p.y > min.y + size.y) continue;
                hits.Add(g);
                keys.Add(DrawOrder(g.transform));
            }
            var order = new List<int>();
            for (int i = 0; i < hits.Count; i++) order.Add(i);
            order.Sort((a, b) => { int c = Compare(keys[b], keys[a]); return c != 0 ? c : b - a; });
            foreach (int i in order)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject, screenPosition = eventData.position, index = raycastResults.Count });
        }

        /// <summary>Screen rectangle of a RectTransform on a screen-space overlay canvas (world units are pixels): bounds of its world corners.</summary>
        internal static bool ScreenRect(RectTransform rt, out Vector2 min, out Vector2 size)
        {
            min = size = Vector2.zero;
            if (rt == null) return false;
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            float x0 = c[0].x, y0 = c[0].y, x1 = x0, y1 = y0;
            foreach (Vector3 p in c) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
            min = new Vector2(x0, y0);
            size = new Vector2(x1 - x0, y1 - y0);
            return true;
        }

        // Canvas order (the nearest canvas with overrideSorting, else the outermost canvas), then the
        // sibling indices from the root down: a larger key is drawn later.
        static List<int> DrawOrder(Transform t)
        {
            var key = new List<int>();
            int canvasOrder = 0;
            bool overridden = false;
            for (; t != null; t = t.parent)
            {
                key.Insert(0, t.GetSiblingIndex());
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && !overridden) { canvasOrder = c.sortingOrder; overridden = c.overrideSorting; }
            }
            key.Insert(0, canvasOrder);
            return key;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}
