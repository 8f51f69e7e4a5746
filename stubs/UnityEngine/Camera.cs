// Stands in for Unity's UnityEngine.Camera, Renderer and SpriteRenderer: settings only, nothing renders.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The viewport rectangle, in screen fractions.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public float aspect { get { return Screen.width * m_Rect.width / (Screen.height * m_Rect.height); } }

        /// <summary>Screen pixels are taken as world units: the camera sits at the origin, unscaled.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Renderer : Component
    {
        [SerializeField] int m_SortingLayerID;

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
