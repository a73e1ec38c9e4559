/*
 * UI for the room-change game. A start button starts the procedure, a status line shows whether
 * the search has begun, and a progress line shows found and total counts. It subscribes to the
 * game's events in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomChangeGameView : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RoomChangeGame _game;

    [SerializeField] private Button _startButton;

    [SerializeField] private Text _statusText;
    [SerializeField] private Text _progressText;

    private void Start()
    {
        _startButton.onClick.AddListener(OnStartClicked);

        _game.ProcedureStartedEvent += OnProcedureStarted;
        _game.ProgressChanged += OnProgressChanged;

        // Shows the state before any event has fired. Before the start this is 0/0, since no
        // changes have been chosen yet.
        Refresh();
    }

    private void OnStartClicked()
    {
        _game.StartProcedure();
    }

    private void OnProcedureStarted()
    {
        Refresh();
    }

    private void OnProgressChanged(int found, int total)
    {
        // Only the progress line changes here. The status text and button are updated by Refresh
        // when the procedure starts.
        _progressText.text = $"{found}/{total}";
    }

    private void Refresh()
    {
        bool started = _game.ProcedureStarted;

        // The button is hidden once started, because StartProcedure ignores any later call.
        _startButton.gameObject.SetActive(started == false);

        _statusText.text = started
            ? "Найдите изменения в помещении"
            : "Осмотрите помещение перед проверкой";

        _progressText.text =
            $"{_game.FoundCount}/{_game.ChangesCount}";
    }

    private void OnDestroy()
    {
        _startButton.onClick.RemoveListener(OnStartClicked);

        // The game may already be destroyed during scene teardown. Unity's null check covers that
        // case before unsubscribing.
        if (_game == null)
        {
            return;
        }

        _game.ProcedureStartedEvent -= OnProcedureStarted;
        _game.ProgressChanged -= OnProgressChanged;
    }
}
