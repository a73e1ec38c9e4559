/*
 * A drop target for puzzle pieces. It asks the puzzle whether the dragged piece fits this slot's
 * id and, if so, moves the piece into this slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PuzzleSlotView : MonoBehaviour, IDropHandler
{
    [SerializeField] private int _slotId;

    private PuzzleGame _game;

    public void Initialize(PuzzleGame game)
    {
        _game = game;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Drops of anything that is not a puzzle piece, or drops with no dragged object, end here
        // as null.
        var piece = eventData.pointerDrag?.GetComponent<PuzzlePieceView>();

        if (piece == null)
        {
            return;
        }

        if (_game.TryPlacePiece(piece.PieceId, _slotId))
        {
            piece.PlaceInto(transform);
        }
    }
}
