using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spot-the-difference game and its objects. Each ChangeableObject switches between a normal and
/// a changed visual, and when interacted with it reports itself to the game. Initialize sets every
/// object to normal and non-interactable. StartProcedure picks up to _changesToFind distinct
/// objects at random, changes them and makes them interactable. TryFindChange counts each changed
/// object once, reverts it, and completes the game when every chosen change has been found.
/// Progress is reported through ProgressChanged as found and total counts.
/// </summary>
public class ChangeableObject : MonoBehaviour, IInteractable
{
    [Header("Visuals")] 
    [SerializeField] private GameObject _normalVisual;
    [SerializeField] private GameObject _changedVisual;

    private RoomChangeGame _game;

    private bool _isChanged;
    private bool _isFound;

    /// <summary>
    /// The prompt appears only for an object that is changed and not yet found.
    /// </summary>
    public string InteractionText => _isChanged && _isFound == false
        ? "E — Отметить изменение"
        : string.Empty;
    public bool IsActive { get; set; } = true;

    public void Initialize(RoomChangeGame game)
    {
        _game = game;
        _isChanged = false;
        _isFound = false;

        UpdateVisual();
    }

    public void SetChanged(bool changed)
    {
        _isChanged = changed;
        UpdateVisual();
    }

    public void SetFound(bool found)
    {
        _isFound = found;
    }

    public void Interact(Player player)
    {
        if (_game == null)
        {
            return;
        }

        _game.TryFindChange(this);
    }

    private void UpdateVisual()
    {
        if (_normalVisual != null)
        {
            // Exactly one visual is active at a time. A visual left unassigned is simply skipped.
            _normalVisual.SetActive(_isChanged == false);
        }

        if (_changedVisual != null)
        {
            _changedVisual.SetActive(_isChanged);
        }
    }
}

public class RoomChangeGame : MiniGame
{
    [Header("Settings")]
    [SerializeField]
    [Min(1)]
    private int _changesToFind = 3;

    [Header("Objects")]
    [SerializeField]
    private ChangeableObject[] _objects;

    private readonly HashSet<ChangeableObject> _changedObjects = new();
    private readonly HashSet<ChangeableObject> _foundObjects = new();

    private bool _procedureStarted;

    public int ChangesCount => _changedObjects.Count;
    public int FoundCount => _foundObjects.Count;
    public bool ProcedureStarted => _procedureStarted;

    public event Action<int, int> ProgressChanged;
    public event Action ProcedureStartedEvent;

    public override void Initialize(MiniGamesService controller)
    {
        foreach (var obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            obj.Initialize(this);
            obj.SetChanged(false);
            // Objects cannot be targeted before the procedure starts, so nothing can be reported
            // early.
            obj.IsActive = false;
        }
    }

    public override void StartGame()
    {
    }

    public override void PauseGame()
    {
    }

    public void StartProcedure()
    {
        if (_procedureStarted || IsCompleted)
        {
            return;
        }

        _procedureStarted = true;

        var available = new List<ChangeableObject>();

        foreach (var obj in _objects)
        {
            // Null entries and duplicate references in the array are dropped, so each object can
            // be chosen only once.
            if (obj != null && !available.Contains(obj))
            {
                available.Add(obj);
            }
        }

        // If there are fewer distinct objects than requested, every one of them is changed. For
        // example, 3 requested with 2 objects available gives 2 changes.
        int changesCount = Mathf.Min(_changesToFind, available.Count);

        for (int i = 0; i < changesCount; i++)
        {
            // Removing the picked entry makes this a draw without replacement. Each pass picks
            // from the objects still left.
            int randomIndex = UnityEngine.Random.Range(0, available.Count);

            var randomObject = available[randomIndex];
            available.RemoveAt(randomIndex);

            _changedObjects.Add(randomObject);

            randomObject.SetChanged(true);
            randomObject.IsActive = true;
        }

        ProcedureStartedEvent?.Invoke();
        // The first report is 0 found out of the number actually changed, which can be less than
        // _changesToFind.
        ProgressChanged?.Invoke(0, ChangesCount);
    }

    public void TryFindChange(ChangeableObject obj)
    {
        if (!_procedureStarted || IsCompleted)
        {
            return;
        }

        // Objects that were never changed are ignored, so interacting with them does not count.
        if (!_changedObjects.Contains(obj))
        {
            return;
        }

        if (!_foundObjects.Add(obj))
        {
            return;
        }

        obj.SetFound(true);
        // The object goes back to its normal look and stops being targetable once found.
        obj.SetChanged(false);
        obj.IsActive = false;

        ProgressChanged?.Invoke(
            _foundObjects.Count,
            _changedObjects.Count);

        // The game completes when every chosen change is found. For example, with 3 changes the
        // third find calls CompleteGame.
        if (_foundObjects.Count >= _changedObjects.Count)
        {
            CompleteGame();
        }
    }
}
