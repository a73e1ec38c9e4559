using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prompt for the interactable the player looks at.
/// </summary>
public class InteractionInfoPanel : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _infoText;

    public void ToggleVisibility(bool value, string info)
    {
        _panel.SetActive(value);
        _infoText.text = info;
    }
}
