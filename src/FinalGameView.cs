/*
 * Final screen panel driven by a GameFinalRoot. Initialzie stores the root, hides the panel and
 * hooks the menu button. Open shows the panel and asks the root to start the sound change, and
 * Dispose unhooks the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Final screen. Opening it starts the music crossfade; its menu button returns to the main menu.
/// </summary>
public class FinalGameView : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _menuButton;

    private GameFinalRoot _root;

    /// <summary>
    /// Open and the button handler both call into _root, so this must run before either of them.
    /// </summary>
    public void Initialzie(GameFinalRoot root)
    {
        _root = root;

        Close();
        SubscribeToEvents();
    }

    public void Open()
    {
        _panel.SetActive(true);
        _root.StartChangeSound();
    }

    public void Close()
    {
        _panel.SetActive(false);
    }

    private void SubscribeToEvents()
    {
        _menuButton.onClick.AddListener(OnMenuButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _menuButton.onClick.RemoveListener(OnMenuButtonClicked);
    }

    private void OnMenuButtonClicked()
    {
        _root.BackToMainMenu();
    }

    public void Dispose()
    {
        UnsubscribeToEvents();
    }
}
