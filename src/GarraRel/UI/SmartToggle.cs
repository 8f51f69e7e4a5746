/*
 * Adds an icon, a configurable sound and an animator bool to the toggle base class.
 * OnUserValueChanged plays the sound through the sound manager and raises onUserValueChanged,
 * while OnValueChanged only mirrors the value into the animator bool named by m_ToggleStateName.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using ToolkitAudio;

namespace GarraRel.UI
{
    public class SmartToggle : BaseSmartToggle<EButtonId>
    {
        [SerializeField]
        private Image m_Icon;
        [SerializeField]
        private string m_SoundId = "sfx_ui_02_selectionbtn";
        [SerializeField]
        private string m_ToggleStateName = "Selected";
        
        public readonly Toggle.ToggleEvent onUserValueChanged = new Toggle.ToggleEvent();

        #region Properties
        public string SoundId
        {
            get => m_SoundId;
            set => m_SoundId = value;
        }

        public Sprite IconSprite
        {
            get => m_Icon ? m_Icon.sprite : null;
            set => SetIconSprite(value);
        }
        #endregion

        protected override void OnEnable()
        {
            // Pushes the current isOn into the animator before the base class's enable logic runs.
            if (animator != null)
                animator.SetBool(m_ToggleStateName, isOn);

            base.OnEnable();
        }

        private void SetIconSprite(Sprite aSprite)
        {
            // A null sprite is ignored, so the setter cannot clear the icon; the getter returns
            // null when no Image is assigned.
            if(m_Icon != null && aSprite != null)
                m_Icon.sprite = aSprite;
        }

        protected override void OnUserValueChanged(bool aIsOn)
        {
            // The sound is skipped when the managers are not ready or the id is null or empty, but
            // the event is raised either way.
            if (Managers.IsReady() && string.IsNullOrEmpty(m_SoundId) == false)
                Managers.Get<SoundManager>().Play(m_SoundId);

            onUserValueChanged.Invoke(aIsOn);
        }

        protected override void OnValueChanged(bool aIsOn)
        {
            if (animator != null)
                animator.SetBool(m_ToggleStateName, aIsOn);
        }
    }
}
