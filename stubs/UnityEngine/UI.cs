// Stand-ins for Unity UI (UnityEngine.UI, Canvas, CanvasGroup, RectTransformUtility, UnityEvent and
// the EventSystems drag and drop interfaces): the parts' state, and a Button
// whose click counts only while it is active in the hierarchy, enabled and interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [field: SerializeField] public UnityEvent onClick { get; set; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable) return;
            onClick.Invoke();
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Button here checks only its own interactable; in Unity, a CanvasGroup whose interactable is
    /// false also makes the Selectables under it non-interactable.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public sealed class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen space is the UI's world space here: one overlay canvas at the origin.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            // The camera is ignored, the rect's rotation is not undone, and the result is always
            // true, while Unity returns false when the point cannot be projected onto the rect's
            // plane.
            Vector3 origin = rect.position;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly System.Collections.Generic.List<UnityAction> _listeners =
            new System.Collections.Generic.List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }

        /// <summary>Null, as for an overlay canvas.</summary>
        public Camera pressEventCamera => null;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
