// Stand-in for the Unity engine: the event system (UnityEngine.EventSystems); the host delivers drags by calling the handlers.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem fallback;
        /// <summary>Set by the host while a touch is on the UI (a button, a list, a panel).</summary>
        public static bool pointerOverUI;

        public static EventSystem current => FindObjectOfType<EventSystem>() ?? (fallback ??= new EventSystem());
        public bool IsPointerOverGameObject() => pointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
