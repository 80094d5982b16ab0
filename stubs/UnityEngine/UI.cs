// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems): the controls keep their values and
// fire their events; nothing is drawn. The EventSystem keeps the selection, and its input module
// moves it with the arrow keys and presses the selected control with Return or Space.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [NonSerialized] private GameObject selected;
        [NonSerialized] private bool moduleActive;

        /// <summary>The first enabled event system; setting it moves that one to the front.</summary>
        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set
            {
                if (value == null || !systems.Remove(value)) return;
                systems.Insert(0, value);
            }
        }

        internal static void Reset() => systems.Clear();

        public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
        public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
        public GameObject currentSelectedGameObject => selected ? selected : null;

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object, unlike Unity's EventSystem, which also sends a deselect
            // event to the old selection and a select event to the new one, so OnSelect is never
            // reached through this stub.
            this.selected = selected;
        }

        protected virtual void OnEnable()
        {
            systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
            moduleActive = false;
        }

        protected virtual void Update()
        {
            if (current != this) return;
            BaseInputModule module = GetComponent<BaseInputModule>();
            if (module == null || !module.enabled) return;
            if (!moduleActive)
            {
                moduleActive = true;
                module.ActivateModule();
            }
            module.Process();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public virtual void ActivateModule() { }
        public abstract void Process();
    }

    public abstract class PointerInputModule : BaseInputModule { }

    public class StandaloneInputModule : PointerInputModule
    {
        public override void ActivateModule()
        {
            GameObject toSelect = eventSystem.currentSelectedGameObject ?? eventSystem.firstSelectedGameObject;
            eventSystem.SetSelectedGameObject(toSelect);
        }

        /// <summary>The object under the pointer; the stand-in has no pointer over the UI.</summary>
        protected GameObject GetCurrentFocusedGameObject() => null;

        public override void Process()
        {
            if (!eventSystem.sendNavigationEvents) return;
            GameObject current = eventSystem.currentSelectedGameObject;
            Selectable selectable = current != null && current.activeInHierarchy ? current.GetComponent<Selectable>() : null;
            if (selectable == null) return;
            Selectable next = null;
            // Navigation reads arrow keys only on the frame they go down, unlike Unity's
            // StandaloneInputModule, which reads the Horizontal and Vertical input axes with key
            // repeat and also handles the mouse.
            if (Input.GetKeyDown(KeyCode.UpArrow)) next = selectable.FindSelectableOnUp();
            else if (Input.GetKeyDown(KeyCode.DownArrow)) next = selectable.FindSelectableOnDown();
            else if (Input.GetKeyDown(KeyCode.LeftArrow)) next = selectable.FindSelectableOnLeft();
            else if (Input.GetKeyDown(KeyCode.RightArrow)) next = selectable.FindSelectableOnRight();
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                selectable.Submit();
                return;
            }
            if (next != null) next.Select();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        public float fillAmount = 1f;
        public Type type;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private SpriteState m_SpriteState;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }

        /// <summary>
        /// Returns the flag alone, unlike Unity, which also returns false when an enclosing
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        /// <summary>What Return or Space does while this is selected; for a button, a click.</summary>
        internal virtual void Submit() { }

        public Selectable FindSelectableOnUp() => Find(m_Navigation.selectOnUp, Vector3.up);
        public Selectable FindSelectableOnDown() => Find(m_Navigation.selectOnDown, Vector3.down);
        public Selectable FindSelectableOnLeft() => Find(m_Navigation.selectOnLeft, Vector3.left);
        public Selectable FindSelectableOnRight() => Find(m_Navigation.selectOnRight, Vector3.right);

        private Selectable Find(Selectable explicitTarget, Vector3 direction)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            if (m_Navigation.mode == Navigation.Mode.None) return null;
            Vector3 here = transform.position;
            // Picks the nearest interactable Selectable lying ahead, by squared distance between
            // positions; Unity instead scores candidates by direction over distance from the
            // rect's edge and skips any whose navigation mode is None, so the two can choose
            // different targets.
            return Runtime.Live<Selectable>()
                .Where(s => s != this && s.interactable && Vector3.Dot(s.transform.position - here, direction) > 0.01f)
                .OrderBy(s => (s.transform.position - here).sqrMagnitude).FirstOrDefault();
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        internal override void Submit() => Press();

        /// <summary>A click: nothing happens unless the button is active and interactable.</summary>
        internal void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        internal override void Submit()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_Value == clamped) return;
            m_Value = clamped;
            if (notify) m_OnValueChanged.Invoke(clamped);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_Value == clamped) return;
                m_Value = clamped;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        public RectTransform viewport;
        public Scrollbar verticalScrollbar;

        public RectTransform content { get => m_Content; set => m_Content = value; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here, whereas Unity recalculates the layout of the given root and its
        /// children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
