/*
 * Interactable for the door itself, created inactive by Initilize. RoomDoor sets IsActive once the
 * code is accepted, and interacting asks RoomDoor to open.
 */
using UnityEngine;

public class DoorView : MonoBehaviour, IInteractable
{
    [SerializeField] private string _intereactionText;

    private RoomDoor _root;
    private bool _isActive;

    public string InteractionText => _intereactionText;
    public bool IsActive { get => _isActive; set => _isActive = value; }

    public void Initilize(RoomDoor root)
    {
        _root = root;
        _isActive = false;
    }

    public void Interact(Player player)
    {
        _root.TryOpenDoor();
    }
}
