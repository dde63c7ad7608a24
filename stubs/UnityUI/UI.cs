// Stand-in for Unity's UI components (UnityEngine.UI): plain state, no layout or drawing; a ScrollRect moves its content.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;

        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Scrolls its content up and down inside its own rect (the view), never past the content's top or
    /// bottom; let go after a drag, the content glides on and slows down (inertia).</summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float horizontalNormalizedPosition;
        const float DecelerationRate = 0.135f; // the share of its speed a glide keeps after a second
        bool dragging;
        float velocity, moved;

        /// <summary>1 with the content's top at the view's top, 0 with its bottom at the view's bottom.</summary>
        public float verticalNormalizedPosition
        {
            get => Range > 0 ? 1 - Scrolled / Range : 1;
            set => Scroll((1 - Mathf.Clamp01(value)) * Range - Scrolled);
        }

        Rect View => ((RectTransform)transform).rect;
        float Range => Mathf.Max(0, content.rect.height - View.height);
        /// <summary>How far the content's top stands above the view's top.</summary>
        float Scrolled => transform.InverseTransformPoint(content.position).y + content.rect.yMax - View.yMax;

        /// <summary>Moves the content up by distance (down when negative) as far as its ends let it; returns how far it went.</summary>
        float Scroll(float distance)
        {
            distance = Mathf.Clamp(Scrolled + distance, 0, Range) - Scrolled;
            content.localPosition += new Vector3(0, distance, 0);
            return distance;
        }

        public void OnBeginDrag(PointerEventData eventData) => dragging = true;
        public void OnDrag(PointerEventData eventData) => moved += Scroll(eventData.delta.y);
        public void OnEndDrag(PointerEventData eventData) => dragging = false;

        void LateUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            // while dragged, the finger's speed smoothed over about a tenth of a second is what the glide starts from
            if (dragging) velocity = Mathf.Lerp(velocity, moved / dt, dt * 10);
            else if (Mathf.Abs(velocity) >= 1 && Scroll(velocity * dt) != 0) velocity *= Mathf.Pow(DecelerationRate, dt);
            else velocity = 0;
            moved = 0;
        }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);
    }
}
