/*
 * A repeat-the-sequence game. The begin button starts or resumes play, and each round appends one
 * random button index and replays the whole sequence with flashes and a ping before accepting
 * input. Presses are checked in order: a wrong one plays the incorrect sound and replays the same
 * sequence, while a finished sequence adds a round or, at _roundsToWin length, completes the game.
 * One coroutine runs at a time through StartRoutine. PauseGame, also run on disable, stops it and
 * brings back the begin button. Initialize must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MemorySequenceGame : MiniGame
{
    [Header("Settings")]
    [SerializeField][Min(1)] private int _roundsToWin = 5;
    [SerializeField] private float _flashDuration = 0.45f;
    [SerializeField] private float _pauseBetweenFlashes = 0.2f;
    [SerializeField] private float _roundDelay = 0.7f;

    [Header("Buttons")]
    [SerializeField] private SequenceButtonView[] _buttons;
    [SerializeField] private Button _beginButton;

    [Header("Sounds")]
    [SerializeField] private AudioSource _source;
    [SerializeField] private AudioClip _pingSound;

    private readonly List<int> _sequence = new List<int>();
    private MiniGamesService _gameService;
    private Coroutine _routine;

    private int _inputIndex;
    private bool _started;
    private bool _acceptingInput;
    private bool _paused;
    private int _generation;

    public override void Initialize(MiniGamesService gameService)
    {
        _gameService = gameService;

        for (int i = 0; i < _buttons.Length; i++)
        {
            // The loop index is copied so that each lambda captures its own button number rather
            // than the shared variable.
            int index = i;
            _buttons[i].Initialize(() => OnButtonPressed(index));
        }

        SubscribeToEvents();
    }

    public void StartRound()
    {
        // The sequence is cleared only on the first start; later calls after a pause keep the
        // progress and add a new step.
        if (!_started)
        {
            _started = true;
            _sequence.Clear();
            _inputIndex = 0;
        }

        _paused = false;

        _beginButton.gameObject.SetActive(false);
        StartRoutine(ShowNextRound());
    }

    public override void StartGame()
    {
        if (IsCompleted)
            return;

        _beginButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops any playback or retry, clears highlights and shows the begin button again unless the
    /// game is completed. Input stays off until a sequence finishes playing.
    /// </summary>
    public override void PauseGame()
    {
        _paused = true;
        _acceptingInput = false;

        StopCurrentRoutine();

        foreach (SequenceButtonView button in _buttons)
        {
            button.ResetVisual();
        }

        _beginButton.gameObject.SetActive(!IsCompleted);
    }

    private IEnumerator ShowNextRound()
    {
        _acceptingInput = false;
        yield return new WaitForSeconds(_roundDelay);

        // Random.Range with ints excludes the upper bound, so the index lies between 0 and the
        // button count minus one.
        _sequence.Add(Random.Range(0, _buttons.Length));
        yield return ShowSequence();
    }

    private IEnumerator ShowSequence()
    {
        _acceptingInput = false;
        _inputIndex = 0;

        foreach (int index in _sequence)
        {
            _buttons[index].LightUp(_flashDuration);
            _source.PlayOneShot(_pingSound);
            // Each step takes the flash time plus the pause, for example 0.45 + 0.2 = 0.65 s with
            // the defaults.
            yield return new WaitForSeconds(_flashDuration + _pauseBetweenFlashes);
        }

        _acceptingInput = true;
        // Clearing the handle here records that no coroutine is running once playback ends.
        _routine = null;
    }

    private void OnButtonPressed(int index)
    {
        if (!_acceptingInput || _paused || IsCompleted)
            return;

        _buttons[index].LightUp(0.2f);

        if (_sequence[_inputIndex] != index)
        {
            OnRoundFail();
            return;
        }

        _inputIndex++;

        if (_inputIndex < _sequence.Count)
            return;

        _acceptingInput = false;

        // For example, with 5 rounds to win, correctly repeating the fifth five-step sequence
        // completes the game.
        if (_sequence.Count >= _roundsToWin)
        {
            CompleteGame();
            return;
        }

        OnRoundComplete();
    }

    private IEnumerator RetryRound()
    {
        yield return new WaitForSeconds(0.8f);
        yield return ShowSequence();
    }

    private void StartRoutine(IEnumerator routine)
    {
        StopCurrentRoutine();
        _routine = StartCoroutine(routine);
    }

    private void StopCurrentRoutine()
    {
        if (_routine == null) return;
        StopCoroutine(_routine);
        _routine = null;
    }

    private void OnRoundComplete()
    {
        StartRoutine(ShowNextRound());
    }

    private void OnRoundFail()
    {
        _acceptingInput = false;
        _gameService.PlayIncorrectSound();
        StartRoutine(RetryRound());
    }

    private void SubscribeToEvents()
    {
        _beginButton.onClick.AddListener(OnBegineButtonClicked);
    }

    private void UnsubscribeToEvents()
    {
        _beginButton.onClick.RemoveListener(OnBegineButtonClicked);
    }

    private void OnBegineButtonClicked()
    {
        StartRound();
    }

    private void OnDisable()
    {
        PauseGame();
    }

    private void OnDestroy()
    {
        UnsubscribeToEvents();
    }
}
