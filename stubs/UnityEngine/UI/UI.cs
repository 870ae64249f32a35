// Stand-in for UnityEngine.UI: the UI components as plain state (texts, images, buttons, input
// fields, sliders, scroll views); nothing is drawn. A button's click is the host calling the
// handler by name.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class UIBehaviour : Behaviour { }

    public class Graphic : UIBehaviour
    {
        [SerializeField]
        Color m_Color = Color.white;

        public bool raycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }

        /// <summary>
        /// Does nothing in this stub. In Unity, Image and RawImage override it to resize the
        /// RectTransform to the pixel size of their sprite or texture.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public float fillAmount = 1f;
        public Type type;
        public bool preserveAspect;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        string m_Text = "";

        public TextAnchor alignment;
        public int fontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public virtual void Select()
        {
            var system = EventSystems.EventSystem.current;
            if (system != null)
                system.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField]
        string m_Text = "";

        public int characterLimit;
        public bool isFocused { get; private set; }
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                m_Text = v;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            // Focus is set at once here. Unity's InputField only flags the activation and takes
            // focus at its next LateUpdate, so there isFocused turns true a frame later.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        float m_Value;

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        [SerializeField]
        float m_Vertical = 1f;

        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set
            {
                m_Vertical = Mathf.Clamp01(value);
                onValueChanged.Invoke(new Vector2(0, m_Vertical));
            }
        }
    }
}
