// Stand-in for the Unity engine: UI components and events. They keep their values and call their
// listeners; nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in mListeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            mListeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in mListeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// Null: no texture is drawn.
        /// </summary>
        public Texture mainTexture
        {
            // Always null here, unlike Unity, whose Image gives its sprite's texture, or a default
            // white texture when there is no sprite and the material has none.
            get { return null; }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        /// <summary>
        /// With no layout, lines are counted from the line breaks.
        /// </summary>
        public TextGenerator cachedTextGenerator
        {
            get { return new TextGenerator(text.Split('\n').Length); }
        }
    }

    public class TextGenerator
    {
        public TextGenerator(int lineCount)
        {
            this.lineCount = lineCount;
        }

        public int lineCount { get; private set; }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class ScrollRect : MonoBehaviour
    {
    }

    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Automatic = 3
        }

        public Mode mode { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Interactable itself and under no CanvasGroup that is not.
        /// </summary>
        public bool IsInteractable()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                // Every ancestor's CanvasGroup counts, enabled or not, and the walk never stops
                // early; Unity's check skips disabled groups and stops at a group that ignores
                // parent groups.
                CanvasGroup group = current.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
            }
            return interactable;
        }

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
    }

    /// <summary>
    /// A pointer click (ExecuteEvents.pointerClickHandler) invokes onClick when the button is
    /// enabled and interactable, as in Unity.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the button's own flag is read, so a non-interactable CanvasGroup above does not
            // block the click, and any pointer button counts; Unity takes only the left button and
            // checks IsInteractable, which includes the groups.
            if (IsActiveAndEnabled() && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
    }

    /// <summary>
    /// The value is held within minValue..maxValue; a change invokes onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        private float mValue;

        public float minValue { get; set; } = 0f;

        public float maxValue { get; set; } = 1f;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get { return mValue; }
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (newValue != mValue)
                {
                    mValue = newValue;
                    onValueChanged.Invoke(mValue);
                }
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        private float mValue;
        private float mSize = 0.2f;

        public float value
        {
            get { return mValue; }
            set { mValue = Mathf.Clamp01(value); }
        }

        public float size
        {
            get { return mSize; }
            set { mSize = Mathf.Clamp01(value); }
        }

        public int numberOfSteps { get; set; }

        public Direction direction { get; set; }
    }

    /// <summary>
    /// Setting value to another index (held within the options) invokes onValueChanged. The list
    /// is never shown.
    /// </summary>
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        private int mValue;

        public List<OptionData> options { get; } = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        public int value
        {
            get { return mValue; }
            set
            {
                if ((value != mValue) && (options.Count > 0))
                {
                    mValue = Mathf.Clamp(value, 0, options.Count - 1);
                    onValueChanged.Invoke(mValue);
                }
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                this.options.Add(new OptionData(option));
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            mValue = 0;
        }

        /// <summary>
        /// No caption is drawn, so there is nothing to refresh.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }

    /// <summary>
    /// Holds its text; onValidateInput is kept for the host to call, as no keyboard types into it.
    /// </summary>
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            Password = 7
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public string text { get; set; } = string.Empty;

        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        public OnValidateInput onValidateInput { get; set; }

        public ContentType contentType { get; set; }

        public char asteriskChar { get; set; } = '*';
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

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
    }

    /// <summary>
    /// The last one awoken is current.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void Awake()
        {
            // Set on Awake and never cleared, even when this system is disabled or destroyed; in
            // Unity a system joins a list when enabled and leaves it when disabled, and current is
            // the first one in it.
            current = this;
        }

        /// <summary>
        /// Nothing here reads the selection, so it is not kept.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (handler, eventData) => handler.OnPointerEnter((PointerEventData)eventData);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (handler, eventData) => handler.OnPointerExit((PointerEventData)eventData);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (handler, eventData) => handler.OnPointerDown((PointerEventData)eventData);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (handler, eventData) => handler.OnPointerUp((PointerEventData)eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, eventData) => handler.OnPointerClick((PointerEventData)eventData);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (handler, eventData) => handler.OnCancel(eventData);

        /// <summary>
        /// Calls the handler on every enabled component of an active target that implements it;
        /// true when there was one.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool isHandled = false;
            if (target.activeInHierarchy)
            {
                foreach (Component component in target.GetComponents<Component>())
                {
                    if ((component is T handler) && (!(component is Behaviour behaviour) || behaviour.IsActiveAndEnabled()))
                    {
                        functor(handler, eventData);
                        isHandled = true;
                    }
                }
            }
            return isHandled;
        }
    }
}
