// Stands in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TMP_FontAsset): texts keep their
// string and style; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }

        /// <summary>Unity gives the text its own copy of the material here; the shared one is kept as is.</summary>
        public Material fontMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
