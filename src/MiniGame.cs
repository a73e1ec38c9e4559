/*
 * Base for mini-games run by MiniGamesService. CompleteGame sets IsCompleted and raises Completed
 * at most once; later calls return early.
 */
using System;
using UnityEngine;

public abstract class MiniGame : MonoBehaviour
{
    public event Action Completed;

    public abstract void Initialize(MiniGamesService controller);
    public abstract void StartGame();
    public abstract void PauseGame();

    public bool IsCompleted;

    protected virtual void CompleteGame()
    {
        if (IsCompleted) return;

        IsCompleted = true;
        Completed?.Invoke();
    }
}
