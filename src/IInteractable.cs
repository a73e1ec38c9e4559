/// <summary>
/// Something a Player can interact with, exposing text and a settable active flag.
/// </summary>
public interface IInteractable
{
    string InteractionText { get; }
    bool IsActive { get; set; }
    void Interact(Player player);
}
