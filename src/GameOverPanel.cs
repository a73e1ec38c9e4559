using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the monster catches the player. The restart button reloads the level; its listener
/// lives from Initialize until Dispose.
/// </summary>
public class GameOverPanel : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _restartButton;

    private RoomRoot _roomRoot;

    public void Initialize(RoomRoot roomRoot)
    {
        _roomRoot = roomRoot;

        Close();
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

    private void SubscribeToEvents()
    {
        _restartButton.onClick.AddListener(OnRestartButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _restartButton.onClick.RemoveListener(OnRestartButtonClicked);
    }

    private void OnRestartButtonClicked()
    {
        _roomRoot.RestartLevel();
    }

    public void Dispose()
    {
        UnsubscribeToEvents();
    }
}
