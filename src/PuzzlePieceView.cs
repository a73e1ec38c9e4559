/*
 * A draggable UI puzzle piece. It is shown only once its id is collected and can be dragged until
 * it is placed. Dragging moves it within its parent rect and keeps the offset where it was
 * grabbed. Raycast blocking is turned off while dragging, so the slot under the pointer can
 * receive the drop. If no slot accepts the piece, it returns to its starting position. PlaceInto
 * reparents it to the slot and locks it there.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class PuzzlePieceView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private int _pieceId;

    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;
    private Canvas _canvas;
    private Transform _originalParent;
    private Vector2 _originalPosition;

    private bool _collected;
    private bool _placed;

    private RectTransform _dragPlane;

    private bool _isDragging;
    private Vector2 _dragOffset;
    
    public int PieceId => _pieceId;

    public void Initialize(PuzzleGame game)
    {
        _rectTransform = GetComponent<RectTransform>();
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvas = GetComponentInParent<Canvas>();
        _originalParent = transform.parent;
        // The position is captured once, in the parent's space at Initialize. A failed drop
        // returns the piece here.
        _originalPosition = _rectTransform.anchoredPosition;
    }
    
    public void SetCollected(bool collected)
    {
        _collected = collected;
        gameObject.SetActive(collected);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!_collected || _placed)
        {
            return;
        }

        _isDragging = true;
        // With the piece no longer blocking raycasts, the drop event reaches the slot beneath it
        // instead of the piece itself.
        _canvasGroup.blocksRaycasts = false;

        _dragPlane = _rectTransform.parent as RectTransform;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _dragPlane,
                eventData.position,
                eventData.pressEventCamera,
                out var localPoint))
        {
            // The offset keeps the grabbed point under the pointer. For example, grabbing 10 units
            // right of the centre keeps the piece's centre 10 units left of the pointer during the
            // drag.
            _dragOffset = _rectTransform.anchoredPosition - localPoint;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isDragging || _dragPlane == null)
        {
            return;
        }

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _dragPlane,
                eventData.position,
                eventData.pressEventCamera,
                out var localPoint))
        {
            _rectTransform.anchoredPosition = localPoint + _dragOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isDragging)
        {
            return;
        }

        _isDragging = false;
        _canvasGroup.blocksRaycasts = true;

        // Unity's event system delivers the drop before the end of the drag. A piece accepted by a
        // slot is therefore already placed here and is not snapped back.
        if (!_placed)
        {
            _rectTransform.anchoredPosition = _originalPosition;
        }
    }

    public void PlaceInto(Transform slot)
    {
        _placed = true;

        // Passing false keeps local values, and the anchors and position set below centre the
        // piece in the slot.
        transform.SetParent(slot, false);

        _rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        _rectTransform.anchoredPosition = Vector2.zero;

        _canvasGroup.blocksRaycasts = true;
        // Together with _placed, this keeps the piece fixed once placed. OnBeginDrag already
        // returns early for placed pieces.
        _canvasGroup.interactable = false;
    }

    private void OnDisable()
    {
        // A piece disabled mid-drag would otherwise stay transparent to raycasts when shown again.
        if (_canvasGroup != null)
        {
            _canvasGroup.blocksRaycasts = true;
        }
    }
}
