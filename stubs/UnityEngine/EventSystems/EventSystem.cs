// Stands in for Unity's UnityEngine.EventSystems: the event system object, event data and the UI
// behaviour base. Pointer events come from the host, which calls the handler interfaces below.
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        [NonSerialized] GameObject mSelected;

        /// <summary>The UI object under the pointer, set while the host delivers a pointer event.</summary>
        [NonSerialized] internal GameObject mPointerOver;

        public GameObject currentSelectedGameObject { get { return mSelected; } }

        /// <summary>
        /// Unity also sends deselect and select events to the old and new objects here; this stub
        /// only stores the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { mSelected = selected; }

        /// <summary>
        /// pointerId is ignored in this stub, unlike Unity, which checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return mPointerOver != null && mPointerOver.activeInHierarchy; }

        protected override void OnEnable()
        {
            if (current == null)
                current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity also defines Middle = 2, which this stub lacks.
        /// </summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
