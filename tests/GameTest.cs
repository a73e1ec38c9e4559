using System;
using System.Collections.Generic;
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

    /// <summary>How often the game has printed the text.</summary>
    protected int Count(string text) => Output.Split(text).Length - 1;

    protected void Start(string scene)
    {
        EngineLoop.Start(scene);
        Game.Frame();
    }

    protected void Play(params string[] commands)
    {
        foreach (string command in commands) Game.Execute(command);
    }

    protected Vector3 PositionOf(string name) => Game.Find(name).transform.position;

    /// <summary>Opens the terminal of the level just started and starts its mini-game.</summary>
    protected void StartMiniGame() => Play("aim Terminal", "press e", "click StartButton");

    /// <summary>The started memory game's cards, in the order `screen` numbers them.</summary>
    protected MemoryCardView[] Cards => Game.Find("Cards").GetComponentsInChildren<MemoryCardView>();

    /// <summary>The index of the first card whose face differs from the first card's.</summary>
    protected int CardUnlikeTheFirst()
    {
        MemoryCardView[] cards = Cards;
        return Array.FindIndex(cards, card => card.SymbolId != cards[0].SymbolId);
    }

    /// <summary>Turns up each pair of the started memory game by what the faces show.</summary>
    protected void SolveMemory()
    {
        MemoryCardView[] cards = Cards;
        for (int first = 0; first < cards.Length; first++)
        {
            int second = Array.FindLastIndex(cards, card => card.SymbolId == cards[first].SymbolId);
            if (second <= first) continue;
            Play($"click Card(Clone)#{first + 1}", $"click Card(Clone)#{second + 1}", "wait 1.5");
        }
    }

    protected void Enter(string code)
    {
        foreach (char digit in code) Play($"aim Key{digit}", "press e");
    }

    /// <summary>The buttons that light up while the round plays, in order.</summary>
    protected List<int> WatchSequence(float delay, int steps)
    {
        var shown = new List<int>();
        var lit = new HashSet<int>();
        for (float time = 0f; time < delay + steps * 0.65f + 0.05f; time += Session.FrameTime)
        {
            string screen = Screen;
            for (int button = 1; button <= 4; button++)
            {
                if (!screen.Contains($"SeqButton{button} \"{button}\" [yellow]")) lit.Remove(button);
                else if (lit.Add(button) && time > 0f) shown.Add(button);
            }
            Game.Frame();
        }
        return shown;
    }

    public void Dispose() => Console.SetOut(_console);
}
