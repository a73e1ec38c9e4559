/*
 * An interactable object whose interaction opens the terminal through the TerminalRoot passed to
 * Initialize, which must be called before any interaction.
 */
using UnityEngine;

public class ComputerTerminal : MonoBehaviour, IInteractable
{
    [SerializeField] private string _interactionText;

    private TerminalRoot _root;

    public string InteractionText => _interactionText;
    public bool IsActive { get; set; } = true;

    public void Initialize(TerminalRoot root)
    {
        _root = root;
    }

    public void Interact(Player player)
    {
        _root.OpenTerminal();
    }
}
