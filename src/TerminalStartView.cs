/*
 * Terminal start screen. Its button asks the terminal root to start the mini-game and plays the
 * button sound. Listeners are added in Initialize and removed in Dispose, and Open and Close only
 * toggle the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TerminalStartView : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _startButton;

    private TerminalRoot _root;

    public void Initialize(TerminalRoot root)
    {
        _root = root;
        SubscribeToEvents();
    }

    public void Open()
    {
        _panel.gameObject.SetActive(true);
    }

    public void Close()
    {
        _panel.gameObject.SetActive(false);
    }

    private void SubscribeToEvents()
    {
        _startButton.onClick.AddListener(OnStartButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _startButton.onClick.RemoveListener(OnStartButtonClicked);
    }

    private void OnStartButtonClicked()
    {
        // The method name suggests starting may not always succeed. The click sound plays in
        // either case.
        _root.TryStartMiniGame();
        _root.PlayTerminalButtonSound();
    }

    public void Dispose()
    {
        UnsubscribeToEvents();
    }
}
