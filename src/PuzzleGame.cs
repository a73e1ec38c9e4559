/*
 * Collect-and-place puzzle mini-game. Pickups in the world, when interacted with, mark a piece id
 * as collected and reveal the matching UI piece. Dragging that UI piece onto a slot with the same
 * id places it. Two sets track collected and placed ids, and the game completes when the number of
 * placed ids equals the number of UI pieces. Initialize hides the pickups and uncollected pieces,
 * and StartGame shows the pickups.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleGame : MiniGame
{
    [Header("Puzzle")]
    [SerializeField] private PuzzlePieceView[] _pieces;
    [SerializeField] private PuzzleSlotView[] _slots;
    [SerializeField] private PuzzlePieceInteractable[] _interactables;

    /// <summary>
    /// Ids, not objects, are tracked, so pickups and UI pieces are matched only through equal
    /// PieceId values.
    /// </summary>
    private readonly HashSet<int> _collectedPieces = new();
    private readonly HashSet<int> _placedPieces = new();
    
    private bool _started;

    public override void Initialize(MiniGamesService controller)
    {
        IsCompleted = false;

        foreach (var interactable in  _interactables)
        {
            interactable.Initialize(this);
        }
        
        foreach (var piece in _pieces)
        {
            piece.Initialize(this);
            // The set is empty on a first Initialize, so each UI piece starts hidden until its id
            // is collected.
            piece.SetCollected(_collectedPieces.Contains(piece.PieceId));
        }

        foreach (var slot in _slots)
        {
            slot.Initialize(this);
        }
    }

    public override void StartGame()
    {
        if (_started)
        {
            return;
        }

        _started = true;
        TogglePiecesVisible(true);
    }

    public override void PauseGame()
    {
    }

    public void CollectPiece(PuzzlePieceInteractable interactablePiece)
    {
        if (IsCompleted)
        {
            return;
        }

        int pieceId = interactablePiece.PieceId;

        // HashSet.Add returns false for an id already collected, so a second pickup with the same
        // id does nothing.
        if (!_collectedPieces.Add(pieceId))
        {
            return;
        }

        interactablePiece.ToggleVisual(false);

        // Only the first UI piece with this id is revealed, because of the break.
        foreach (var piece in _pieces)
        {
            if (piece.PieceId != pieceId)
            {
                continue;
            }

            piece.SetCollected(true);
            break;
        }
    }
    
    public bool TryPlacePiece(int pieceId, int slotId)
    {
        if (!_collectedPieces.Contains(pieceId))
        {
            return false;
        }

        if (_placedPieces.Contains(pieceId))
        {
            return false;
        }

        // A piece fits only the slot whose id is equal to its own.
        if (pieceId != slotId)
        {
            return false;
        }

        _placedPieces.Add(pieceId);

        // Completion compares against the number of UI pieces. With 3 pieces, the third successful
        // placement calls CompleteGame.
        if (_placedPieces.Count == _pieces.Length)
        {
            CompleteGame();
        }

        return true;
    }

    public void TogglePiecesVisible(bool value)
    {
        foreach (var pieceInteractable in _interactables)
        {
            pieceInteractable.ToggleVisual(value);
        }
    }
}
