/*
 * Terminal camera screen. An open button shows the panel, a back button hides it, and both play
 * the terminal's button sound. Initialize adds the button listeners and Dispose removes them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TerminalCameraView : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _openButton;
    [SerializeField] private Button _backButton;

    private TerminalRoot _root;

    public void Initialize(TerminalRoot root)
    {
        _root = root;
        SubscribeToEvetns();
    }

    public void Open()
    {
        _panel.gameObject.SetActive(true);
    }

    public void Close()
    {
        _panel.gameObject.SetActive(false);
    }

    private void SubscribeToEvetns()
    {
        _openButton.onClick.AddListener(OnOpenButtonClicked);
        _backButton.onClick.AddListener(OnBackButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _openButton.onClick.RemoveListener(OnOpenButtonClicked);
        _backButton.onClick.RemoveListener(OnBackButtonClicked);
    }

    private void OnOpenButtonClicked()
    {
        Open();
        // The sound plays after the panel opens, through the terminal root passed to Initialize.
        _root.PlayTerminalButtonSound();
    }

    private void OnBackButtonClicked()
    {
        Close();
        _root.PlayTerminalButtonSound();
    }

    public void Dispose()
    {
        // Removes the listeners added in Initialize. The panel's visibility is not changed.
        UnsubscribeToEvents();
    }
}
