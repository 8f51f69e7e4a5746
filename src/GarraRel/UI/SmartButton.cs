/*
 * A button that holds an optional icon and plays a UI sound through the shared SoundManager when
 * clicked.
 */
using ToolkitAudio;
using UnityEngine;
using UnityEngine.UI;


namespace GarraRel.UI
{
    public class SmartButton : BaseSmartButton<EButtonId>
    {
        [SerializeField] private Image m_Icon = default;
        [SerializeField] private string m_SoundId = "sfx_ui_02_selectionbtn";

        public string SoundId { get => m_SoundId; set => m_SoundId = value; }

        public Sprite IconSprite
        {
            // Returns null when no icon Image is assigned.
            get => m_Icon ? m_Icon.sprite : null;
            set => SetIconSprite(value);
        }

        private void SetIconSprite(Sprite aSprite)
        {
            // A null sprite is ignored, so the icon keeps whatever sprite it already had.
            if (m_Icon != null && aSprite != null)
            {
                m_Icon.sprite = aSprite;
            }
        }

        protected override void OnClick()
        {
            // The sound plays only once the managers report ready. An empty SoundId silences the
            // button.
            if (Core.Managers.IsReady() && !string.IsNullOrEmpty(m_SoundId))
            {
                Core.Managers.Get<SoundManager>().Play(m_SoundId);
            }
        }

    }
}
