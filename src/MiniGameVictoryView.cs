/*
 * Victory panel of the terminal. Initialize hides the panel, writes the TerminalRoot's door code
 * into the text once, and hooks up the continue button, which calls back to the root and plays its
 * button sound. Open and Close only toggle the panel, and Dispose removes the continue-button
 * listeners added at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameVictoryView : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Text _codeText;
    [SerializeField] private Button _continueButton;

    private TerminalRoot _root;

    public void Initialize(TerminalRoot root)
    {
        _root = root;

        Close();
        UpdateDoorCode();
        SubscribeToEvents();
    }

    public void Open()
    {
        _panel.SetActive(true);
    }

    public void Close()
    {
        _panel.SetActive(false);
    }

    private void UpdateDoorCode()
    {
        _codeText.text = _root.DoorCode;
    }

    private void SubscribeToEvents()
    {
        _continueButton.onClick.AddListener(OnContinueButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _continueButton.onClick.RemoveAllListeners();
    }

    private void OnContinueButtonClicked()
    {
        _root.OnContinueClicked();
        _root.PlayTerminalButtonSound();
    }

    public void Dispose()
    {
        UnsubscribeToEvents();
    }
}
