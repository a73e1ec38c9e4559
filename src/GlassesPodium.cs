/*
 * Interactable that reports to its GameFinalRoot that the glasses were put on; Initialize must
 * provide the root before the first interaction.
 */
using DG.Tweening;
using UnityEngine;

public class GlassesPodium : MonoBehaviour, IInteractable
{
    [SerializeField] private string _interactionText;

    private GameFinalRoot _root;

    public string InteractionText => _interactionText;
    public bool IsActive { get; set; } = true;

    public void Initialize(GameFinalRoot root)
    {
        _root = root;
    }

    public void Interact(Player player)
    {
        _root.OnGlassesPutOn();
    }
}
