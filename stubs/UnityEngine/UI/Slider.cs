// Stands in for Unity's UnityEngine.UI.Slider: a clamped value and its change event; a press or a
// drag sets the value from the pointer's place along the slider's own rectangle, left to right.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;
            base.OnPointerDown(eventData);
            // Unity leaves the value alone when the press lands on the handle; here every press
            // moves it to the pointer.
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;
            UpdateDrag(eventData);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform area = (RectTransform)transform;
            // The screen position is used as a world point, unlike Unity, which converts it
            // through the event camera.
            Vector3 local = area.InverseTransformPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
            Rect rect = area.rect;
            if (rect.width <= 0f)
                return;
            Set(Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((local.x - rect.x) / rect.width)), true);
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                newValue = Mathf.Round(newValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }
    }
}
