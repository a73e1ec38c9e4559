using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene of the host's build list and plays it with the host's commands, as a player would.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _output = new StringWriter();

    protected readonly Session Game = new Session();

    protected GameTest()
    {
        Console.SetOut(_output);
        Scenes.Register();
        UnityEngine.Random.InitState(1);
    }

    /// <summary>What the game printed: the sounds it started and the errors it logged.</summary>
    protected string Output => _output.ToString();

    protected string Screen => Game.Screen();

    protected void Start(string scene)
    {
        EngineLoop.Start(scene);
        Game.Frame();
    }

    protected void Play(params string[] commands)
    {
        foreach (string command in commands) Game.Execute(command);
    }

    public void Dispose() => Console.SetOut(_console);
}
