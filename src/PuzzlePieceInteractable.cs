/*
 * A world pickup for one puzzle piece. It starts hidden when Initialize runs, is shown by the
 * puzzle when the game starts, and on interaction asks the puzzle to collect it. The puzzle then
 * hides it again.
 */
using UnityEngine;

public class PuzzlePieceInteractable : MonoBehaviour, IInteractable
{
    [SerializeField] private int _pieceId;

    private PuzzleGame _root;

    public string InteractionText => "E — Подобрать фрагмент";
    public bool IsActive { get; set; } = true;
    public int PieceId => _pieceId;

    public void Initialize(PuzzleGame root)
    {
        _root = root;
        ToggleVisual(false);
    }
    
    public void Interact(Player player)
    {
        _root.CollectPiece(this);
    }

    public void ToggleVisual(bool value)
    {
        gameObject.SetActive(value);
        // Tying IsActive to visibility keeps the interaction raycast from targeting a hidden
        // pickup.
        IsActive = value;
    }
}
