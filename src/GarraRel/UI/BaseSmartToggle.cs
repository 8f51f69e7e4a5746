/*
 * Toggle base that separates user clicks from any value change: OnValueChanged hears every change
 * of isOn, while OnUserValueChanged runs only for a left click on an active, interactable toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarraRel.UI
{
    public abstract class BaseSmartToggle<T> : Toggle
    {
        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnValueChanged);
        }

        protected override void OnDestroy()
        {
            onValueChanged.RemoveListener(OnValueChanged);
        }

        public override void OnPointerClick(PointerEventData aEventData)
        {
            if (aEventData.button != PointerEventData.InputButton.Left)
                return;

            if (!IsActive() || !IsInteractable())
                return;

            // Setting isOn fires onValueChanged, so OnValueChanged runs before OnUserValueChanged.
            isOn = !isOn;
            OnUserValueChanged(isOn);
        }

        protected virtual void OnUserValueChanged(bool aIsOn) { }
        protected virtual void OnValueChanged(bool aIsOn) { }
    }
}
