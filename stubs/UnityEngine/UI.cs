// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems (Unity UI):
// graphics, selectables, events and pointer handlers; no rendering or layout.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    // A listener that throws is reported (Engine.Errors, log) and the others still run.
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (var c in calls.ToArray()) Engine.Guard(() => c());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (var c in calls.ToArray()) Engine.Guard(() => c(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class PointerEventData
    {
        internal PointerEventData() { }
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Material m_Material;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material
        {
            get => m_Material ?? (defaultMaterial ??= new Material(Shader.Find("UI/Default")));
            set => m_Material = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Empty in this stub, so nothing is queued for rebuild; Unity marks the layout, vertices
        /// and material dirty here.
        /// </summary>
        public virtual void SetAllDirty() { }
        /// <summary>
        /// Only clears the helper, unlike Unity, which fills it with the rect's quad.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// Leaves the size unchanged, unlike Unity, which sizes the RectTransform to the sprite's
        /// pixels.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// A rough width of length × fontSize (5 characters at 14 give 70), where Unity measures
        /// the font's glyphs.
        /// </summary>
        public virtual float preferredWidth => m_Text.Length * fontSize;
    }

    public class RawImage : MaskableGraphic
    {
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        Graphic m_TargetGraphic;
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic is null && go is not null) m_TargetGraphic = GetComponent<Image>() ?? GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        /// <summary>
        /// Checks only the flag; Unity also returns false when a parent CanvasGroup blocks
        /// interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity's Button reacts only to the left button.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public class OnChangeEvent : UnityEvent<string> { }
        string m_Text = "";
        Graphic m_Placeholder;
        Text m_TextComponent;
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
        public Graphic placeholder
        {
            // Found by child name here; in Unity these references are only what is assigned.
            get => m_Placeholder ??= transform?.Find("Placeholder")?.GetComponent<Graphic>();
            set => m_Placeholder = value;
        }
        public Text textComponent
        {
            get => m_TextComponent ??= transform?.Find("Text")?.GetComponent<Text>();
            set => m_TextComponent = value;
        }
        /// <summary>
        /// Does nothing, where Unity's InputField starts editing on click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        int m_Value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value
        {
            get => m_Value;
            set
            {
                value = Clamp(value);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
        // Views hold no options, so with none the value is taken as given.
        int Clamp(int v) => options.Count == 0 ? Math.Max(0, v) : Mathf.Clamp(v, 0, options.Count - 1);
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        RectTransform m_Content;
        float h, v = 1;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content
        {
            get
            {
                // Unity gives only the assigned content; this stub searches for a descendant named
                // content, else takes the first child's first child or the first child.
                if (m_Content is null && go is not null)
                {
                    var t = FindNamed(transform, "content");
                    if (t is null && transform.childCount > 0)
                        t = transform.GetChild(0).childCount > 0 ? transform.GetChild(0).GetChild(0) : transform.GetChild(0);
                    m_Content = t as RectTransform;
                }
                return m_Content;
            }
            set => m_Content = value;
        }
        static Transform FindNamed(Transform t, string n)
        {
            foreach (var c in t.children)
            {
                if (string.Equals(c.go._name, n, StringComparison.OrdinalIgnoreCase)) return c;
                var d = FindNamed(c, n);
                if (d is not null) return d;
            }
            return null;
        }
        // The content's left edge sits at its parent's (the viewport's) origin; the position moves
        // it across the width that the content has beyond the viewport, and no further.
        float Range => content.parent is RectTransform view ? content.sizeDelta.x - view.sizeDelta.x : 0;
        public float horizontalNormalizedPosition
        {
            get => h;
            set
            {
                if (h == value) return;
                h = value;
                if (Range > 0) content.anchoredPosition = new Vector2(-Mathf.Clamp01(h) * Range, content.anchoredPosition.y);
                onValueChanged.Invoke(new Vector2(h, v));
            }
        }
        /// <summary>A drag by delta (world units) moves the content within its range and reports the position.</summary>
        internal void Drag(Vector3 delta)
        {
            if (Range <= 0) return;
            float x = Math.Clamp(content.anchoredPosition.x + delta.x / content.parent.lossyScale.x, -Range, 0);
            content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
            h = -x / Range;
            onValueChanged.Invoke(new Vector2(h, v));
        }
        public float verticalNormalizedPosition
        {
            get => v;
            // Moves no content, unlike Unity, which scrolls vertically too.
            set { if (v == value) return; v = value; onValueChanged.Invoke(new Vector2(h, v)); }
        }
    }

    public class VertexHelper : IDisposable
    {
        /// <summary>
        /// These record nothing, unlike Unity's VertexHelper, which keeps vertices and triangles.
        /// </summary>
        public void Clear() { }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { }
        public void AddTriangle(int idx0, int idx1, int idx2) { }
        public void Dispose() { }
    }
}
