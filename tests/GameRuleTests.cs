/*
 * Each test plays a level through the session's commands and checks a rule that a job rests on:
 * when the keypad takes digits, which memory clicks count, how a paused sequence resumes, that
 * fragments and placed pieces stay put, which objects can be marked, and that the terminal opens
 * and closes once. Counts of printed sounds show which inputs were ignored.
 */
using DrameLor.Framework.Core.Events;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game's parts that the jobs rest on.</summary>
public class GameRuleTests : GameTest
{
    [Fact]
    public void TheKeypadTakesDigitsOnlyWhileActive()
    {
        Start("Level1");
        Play("aim Key1", "press e");
        // Before the memory game is solved the keypad is locked, so a key press gives no beep.
        Assert.Equal(0, Count("sound: KeyBeep"));

        StartMiniGame();
        SolveMemory();
        Play("click ContinueButton");
        // Five digits give four beeps and a display of 1239, so input stops at four digits.
        Enter("12398");
        Assert.Equal(4, Count("sound: KeyBeep"));
        Assert.Contains("text KeypadDisplay \"1239\"", Screen);

        Play("wait 1");
        // One second after the fourth digit the keypad shows its verdict, and a digit then is
        // ignored; three seconds later it accepts digits again.
        Enter("5");
        Assert.Equal(4, Count("sound: KeyBeep"));
        Play("wait 3");
        Enter("4826");
        Assert.Equal(8, Count("sound: KeyBeep"));
        Assert.Contains("text KeypadDisplay \"4826\"", Screen);

        Play("wait 1");
        Enter("1");
        Assert.Equal(8, Count("sound: KeyBeep"));
        Assert.Contains("text KeypadDisplay \"Проход открыт\"", Screen);
    }

    [Fact]
    public void MemoryIgnoresClicksOnTheSameCardAndWhileAPairIsChecked()
    {
        Start("Level1");
        StartMiniGame();
        int other = CardUnlikeTheFirst();
        // third is 1 or 2, whichever other is not, so it is distinct from card 0 and other; names
        // count from 1, so other 1 gives third 2 and Card(Clone)#3.
        int third = other == 1 ? 2 : 1;

        Play("click Card(Clone)#1", "click Card(Clone)#1", "wait 0.5", "click Card(Clone)#1");
        Assert.Equal(1, Count("sound: CardFlip"));
        // Half a second after the second click the mismatch is still being checked, so the third
        // card stays face down; one second later the same click turns it.
        Play($"click Card(Clone)#{other + 1}", "wait 0.5", $"click Card(Clone)#{third + 1}");
        Assert.Equal(2, Count("sound: CardFlip"));
        Assert.Contains($"button Card(Clone)#{third + 1} \"?\"", Screen);

        Play("wait 1", $"click Card(Clone)#{third + 1}", "wait 0.5");
        Assert.DoesNotContain($"button Card(Clone)#{third + 1} \"?\"", Screen);
    }

    [Fact]
    public void APausedSequenceWaitsForBeginAndResumesWithOneMoreStep()
    {
        Start("Level2");
        StartMiniGame();
        Play("click BeginButton");
        int first = WatchSequence(0.7f, 1)[0];
        Play($"click SeqButton{first}", "wait 0.8");

        // The pause falls in the second round, because the first was answered correctly; a press
        // while paused counts neither as right nor as wrong.
        Object.FindAnyObjectByType<TerminalRoot>().Context.GetService<MiniGamesService>().PauseGame();
        Play("wait 1", $"click SeqButton{first}");
        Assert.Contains("button BeginButton", Screen);
        Assert.DoesNotContain("[yellow]", Screen);
        Assert.Equal(0, Count("sound: Incorrect"));

        Play("click BeginButton");
        // The resumed round has three steps, one more than the two-step round that was
        // interrupted, and it keeps the first step.
        var resumed = WatchSequence(0.7f, 3);
        Assert.Equal(3, resumed.Count);
        Assert.Equal(first, resumed[0]);
    }

    [Fact]
    public void AFragmentIsPickedUpOnceAndAPlacedPieceStaysInItsSlot()
    {
        Start("Level3");
        Play("aim Fragment1");
        StartMiniGame();
        Play("press escape", "aim Fragment1", "press e", "aim Fragment1", "aim Terminal", "press e");
        // Of three aims at Fragment1, only the middle one, after the mini-game starts, can find
        // it, since the pickup needs it; the one before the start and the one after the pickup
        // miss.
        Assert.Equal(2, Count("no Fragment1 in sight"));
        Assert.Contains("text Piece1", Screen);
        Assert.DoesNotContain("text Piece2", Screen);

        // A second drag leaves a placed piece in Slot1, at the slot's position; one piece does not
        // finish the puzzle.
        Play("drag Piece1 Slot1", "drag Piece1 Slot2");
        Assert.Equal(2, Count("Piece1 is in Slot1"));
        Assert.Equal(PositionOf("Slot1"), PositionOf("Piece1"));
        Assert.DoesNotContain("CodeText", Screen);
    }

    [Fact]
    public void OnlyObjectsChangedByTheCheckCanBeMarked()
    {
        Start("Level4");
        StartMiniGame();
        Play("press escape", "aim Vase");
        Assert.DoesNotContain("PromptText", Screen);

        Play("aim Terminal", "press e", "click CheckButton", "press escape");
        string marked = null;
        foreach (string item in new[] { "Vase", "Lamp", "Clock", "Picture", "Books" })
        {
            Play($"aim {item}");
            // Items that show a prompt are the changed ones: the first of them is kept for later,
            // and e pressed on the others must not count, as 0/3 shows.
            if (Screen.Contains("PromptText")) marked ??= item;
            else Play("press e");
        }
        Assert.Contains("text ProgressText \"0/3\"", Screen);

        // Two presses on one item count once, and its prompt goes away.
        Play($"aim {marked}", "press e", "press e");
        Assert.Contains("text ProgressText \"1/3\"", Screen);
        Assert.DoesNotContain("PromptText", Screen);
    }

    [Fact]
    public void TheTerminalOpensAndClosesOnce()
    {
        Start("Level1");
        IEventBus bus = Object.FindAnyObjectByType<RoomRoot>().Context.GetService<IEventBus>();
        int closes = 0;
        bus.Subscribe<TerminalCloseEvent>(_ => closes++);

        Play("aim Terminal", "press e", "press e");
        // Neither a second e nor a direct Interact opens the open terminal again; likewise two
        // escapes and a direct CloseTerminal publish a single close event.
        Object.FindAnyObjectByType<ComputerTerminal>().Interact(null);
        Assert.Equal(1, Count("sound: TerminalOpen"));

        Play("press escape", "press escape");
        Object.FindAnyObjectByType<TerminalRoot>().CloseTerminal();
        Assert.Equal(1, closes);
    }
}
