// Stand-in for Unity's UnityEngine.UI (uGUI): graphics, controls, toggle groups and scroll rect as data and events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperRight = 2, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight = 8 }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> enabledGraphics = new List<Graphic>();
        internal static Graphic[] Enabled() { enabledGraphics.RemoveAll(g => g == null); return enabledGraphics.ToArray(); }

        /// <summary>
        /// Fixed at true with no setter here; Unity's Graphic.raycastTarget can be set.
        /// </summary>
        public virtual bool raycastTarget { get; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        protected override void OnEnable() { enabledGraphics.Add(this); }
        protected override void OnDisable() { enabledGraphics.Remove(this); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic { }

    /// <summary>Tests graphics itself through EventSystem.RaycastAll; kept for AddComponent.</summary>
    public class GraphicRaycaster : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// Always true with no setter here. In Unity, interactable can be set, and IsInteractable
        /// also checks that parent CanvasGroups allow interaction.
        /// </summary>
        public bool interactable { get; } = true;
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Min, m_Max = 1, m_Value;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float minValue { get { return m_Min; } set { if (m_Min != value) { m_Min = value; Set(m_Value); } } }
        public float maxValue { get { return m_Max; } set { if (m_Max != value) { m_Max = value; Set(m_Value); } } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        void Set(float input)
        {
            float v = Math.Clamp(input, Math.Min(m_Min, m_Max), Math.Max(m_Min, m_Max));
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        ToggleGroup m_Group;
        bool m_IsOn;

        /// <summary>Setting it leaves the old group and joins the new one while active (a toggle that is on then turns the group's others off).</summary>
        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        /// <summary>Raises onValueChanged on a change; turning one on turns the others of its group off, and a group without allowSwitchOff keeps its last one on.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMember) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this);
            }
        }

        protected override void OnEnable() { SetToggleGroup(m_Group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); }
        /// <summary>
        /// The event's button is ignored here, so any button flips the toggle; Unity's Toggle
        /// reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (Toggle t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }

    /// <summary>
    /// Content moves inside the view (viewport, else this object). Normalized positions are computed
    /// from the world rectangles of content and view as Unity does: 0 = content's left/bottom edge at
    /// the view's, 1 = its right/top edge at the view's. onValueChanged is raised in LateUpdate when the
    /// content moved or either size changed since the previous LateUpdate. A drag moves the content by
    /// the pointer's delta along the enabled axes (no inertia or elasticity).
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        /// <summary>
        /// With no setter, this stays null, so viewRect is always this object's own RectTransform;
        /// Unity's viewport can be assigned.
        /// </summary>
        public RectTransform viewport { get; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();
        Vector3 m_PrevPosition, m_PrevSize, m_PrevViewSize;
        bool m_HasPrev;

        RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        /// <summary>
        /// Get-only here; Unity's normalizedPosition can also be set.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
        }

        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Vector2 vMin, vSize, cMin, cSize;
            EventSystem.ScreenRect(viewRect, out vMin, out vSize);
            EventSystem.ScreenRect(content, out cMin, out cSize);
            viewMin = axis == 0 ? vMin.x : vMin.y; viewSize = axis == 0 ? vSize.x : vSize.y;
            contentMin = axis == 0 ? cMin.x : cMin.y; contentSize = axis == 0 ? cSize.x : cSize.y;
        }

        float GetNormalized(int axis)
        {
            float vMin, vSize, cMin, cSize;
            Bounds(axis, out vMin, out vSize, out cMin, out cSize);
            if (cSize - vSize <= Math.Max(1e-6f * Math.Max(Math.Abs(cSize), Math.Abs(vSize)), 1e-5f)) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }

        void SetNormalized(float value, int axis)
        {
            float vMin, vSize, cMin, cSize;
            Bounds(axis, out vMin, out vSize, out cMin, out cSize);
            float d = vMin - value * (cSize - vSize) - cMin;
            if (Math.Abs(d) > 0.01f) content.position += axis == 0 ? new Vector3(d, 0, 0) : new Vector3(0, d, 0);
        }

        protected override void OnEnable() { m_HasPrev = false; }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            RectTransform view = viewRect;
            Vector3 pos = content.localPosition, size = content.sizeDelta, viewSize = view != null ? (Vector3)view.sizeDelta : Vector3.zero;
            bool moved = m_HasPrev && (pos != m_PrevPosition || size != m_PrevSize || viewSize != m_PrevViewSize);
            m_HasPrev = true; m_PrevPosition = pos; m_PrevSize = size; m_PrevViewSize = viewSize;
            if (moved) onValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// Any button drags here, with no prior OnBeginDrag needed; Unity's ScrollRect drags only
        /// with the left button and only after a drag has begun.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            content.position += new Vector3(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0, 0);
        }
    }
}
