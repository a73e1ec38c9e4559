/*
 * Each test loads a scene, plays it through the session's text commands and checks what a player
 * would notice: entries of the Screen text (text, button, image, camera and cursor), the sounds
 * and errors printed to Output, and the positions of objects. Together they cover the main menu,
 * walking and aiming, the terminal and its camera panel, the four mini-games, the keypad and door,
 * the monster, the final scene and the teardown of a level's roots.
 */
using System.Collections.Generic;
using System.Linq;
using DrameLor.Framework.Core.Events;
using UnityEngine;
using Xunit;

/// <summary>One test for each job the game offers, as the player sees it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void MainMenuStartLoadsTheFirstLevelAndExitQuits()
    {
        Start(Scenes.MainMenu);
        // A load happens on a later frame, so the short wait is what lets the screen report
        // Level1.
        Play("click StartButton", "wait 0.1");
        Assert.StartsWith("scene Level1,", Screen);

        Start(Scenes.MainMenu);
        Play("click ExitButton");
        Assert.True(Game.HasQuit);
    }

    [Fact]
    public void LevelStartsWithHalfVolumeMusicAFadeFromBlackAndPlayerInput()
    {
        Start("Level1");
        // The music plays on the Music source at half volume from the start, while the fade
        // overlay begins almost fully black.
        Assert.Contains("sound: LevelMusic (Music, looping, volume 0.50)", Output);
        Assert.Contains("image FadeOverlay [black 99%]", Screen);
        Assert.Contains("cursor locked", Screen);

        Play("wait 2.5");
        // The overlay is 25% black after 2.5 s and gone by 5 s; any change to the fade's length or
        // shape moves these numbers.
        Assert.Contains("image FadeOverlay [black 25%]", Screen);
        Play("wait 2.5");
        Assert.DoesNotContain("FadeOverlay", Screen);
    }

    [Fact]
    public void WalkingFollowsTheViewAndPitchIsClamped()
    {
        Start("Level1");
        Play("hold w 1");
        // One second of w moves 3.5 units along the view.
        Assert.Equal(3.5f, PositionOf("Player").z, 2);

        Play("look 750 0", "hold w 1", "hold a 0.5");
        // Looking 750 across turns the view a quarter, so w now moves along x by 3.5; half a
        // second of a moves left by 1.75, giving z = 3.5 + 1.75 = 5.25.
        Assert.Equal(3.5f, PositionOf("Player").x, 2);
        Assert.Equal(5.25f, PositionOf("Player").z, 2);

        Play("look 0 -2000");
        // 0.9848 is the sine of 80°, so the pitch stops at 80° down, and after a larger upward
        // look at 80° up.
        Assert.Equal(-0.9848f, Game.Find("PlayerCam").transform.forward.y, 3);
        Play("look 0 3000");
        Assert.Equal(0.9848f, Game.Find("PlayerCam").transform.forward.y, 3);
    }

    [Fact]
    public void AnInteractableInReachShowsItsPromptAndEUsesIt()
    {
        Start("Level1");
        Assert.DoesNotContain("PromptText", Screen);
        Play("aim Terminal");
        Assert.Contains("text PromptText \"E — Открыть терминал\"", Screen);

        // Looking up 300 moves the aim off the terminal, and the prompt goes with it.
        Play("look 0 300");
        Assert.DoesNotContain("PromptText", Screen);

        Play("aim Terminal", "press e");
        Assert.Contains("sound: TerminalOpen", Output);
    }

    [Fact]
    public void TheTerminalTakesOverTheViewWhileOpenAndEscapeUndoesIt()
    {
        Start("Level1");
        Vector3 monster = PositionOf("Monster");
        // With the terminal's camera panel open, w does not move the player, while the monster
        // advances more than 0.3 units in one second.
        Play("aim Terminal", "press e", "click CamerasButton", "hold w 1");
        Assert.Contains("camera TerminalCam, cursor free", Screen);
        Assert.DoesNotContain("Crosshair", Screen);
        Assert.Contains("feed CctvFeed live", Screen);
        Assert.Equal(0f, PositionOf("Player").z);
        Assert.True(PositionOf("Monster").z > monster.z + 0.3f);

        Play("press escape");
        monster = PositionOf("Monster");
        // After escape this click changes nothing: the player camera is back, the feed shows no
        // signal, and the monster stays still for the second.
        Play("click CamerasButton", "wait 1");
        Assert.Contains("camera PlayerCam, cursor locked", Screen);
        Assert.Contains("text Crosshair", Screen);
        Assert.Contains("text PromptText \"E — Открыть терминал\"", Screen);
        Assert.Contains("feed CctvFeed no signal", Screen);
        Assert.Equal(monster.z, PositionOf("Monster").z);
        Play("hold w 0.5");
        // Walking works again: half a second at 3.5 units per second gives 1.75, more than 1.
        Assert.True(PositionOf("Player").z > 1f);
    }

    [Fact]
    public void TheCameraPanelOpensAndGoesBack()
    {
        Start("Level1");
        Play("aim Terminal", "press e", "click CamerasButton");
        Assert.Contains("button BackButton", Screen);
        Assert.Contains("feed CctvFeed", Screen);

        Play("click BackButton");
        Assert.DoesNotContain("CctvFeed", Screen);
        // Two button sounds: one for opening the camera panel, one for going back.
        Assert.Equal(2, Count("sound: TerminalButton"));

        Play("click CamerasButton", "press escape", "aim Terminal", "press e");
        // Closing with escape and reopening shows the terminal without the camera feed.
        Assert.DoesNotContain("CctvFeed", Screen);
    }

    [Fact]
    public void TheStartButtonStartsTheMiniGameOnce()
    {
        Start("Level1");
        StartMiniGame();
        // Starting removes the start button and deals eight face-down cards, four pairs.
        Assert.DoesNotContain("StartButton", Screen);
        Assert.Contains("button Card(Clone)#8 \"?\"", Screen);
        Assert.Contains("text PairsText \"0/4\"", Screen);

        Play("click Card(Clone)#1", "wait 0.5", "press escape", "aim Terminal", "press e");
        Assert.DoesNotContain("StartButton", Screen);
        // Closing and reopening keeps the game: there is no new start button, and the one card
        // turned up stays up.
        Assert.Single(Cards, card => card.IsRevealed);
    }

    [Fact]
    public void MemoryCardsKeepPairsAndFlipMismatchesBack()
    {
        Start("Level1");
        StartMiniGame();
        int other = CardUnlikeTheFirst();
        // Half a second in, both mismatched cards are still shown; by 1.5 s they are turned back
        // with the Incorrect sound, and no pair is counted.
        Play("click Card(Clone)#1", $"click Card(Clone)#{other + 1}", "wait 0.5");
        Assert.DoesNotContain("button Card(Clone)#1 \"?\"", Screen);
        Play("wait 1");
        Assert.Contains("sound: Incorrect", Output);
        Assert.Contains("button Card(Clone)#1 \"?\"", Screen);
        Assert.Contains("text PairsText \"0/4\"", Screen);

        SolveMemory();
        Assert.Contains("text PairsText \"4/4\"", Screen);
        Assert.Contains("sound: Win", Output);
    }

    [Fact]
    public void TheSequenceIsShownRepeatedAndReplayedAfterAWrongPress()
    {
        Start("Level2");
        StartMiniGame();
        Play("click BeginButton");
        Assert.DoesNotContain("BeginButton", Screen);
        for (int round = 1; round <= 5; round++)
        {
            List<int> shown = WatchSequence(0.7f, round);
            Assert.Equal(round, shown.Count);
            if (round == 2)
            {
                // shown[0] % 4 + 1 is always another button of 1 to 4 (4 gives 1, 2 gives 3), so
                // this press is wrong; the same round is then replayed and watched with a 0.8 s
                // start.
                Play($"click SeqButton{shown[0] % 4 + 1}");
                Assert.Contains("sound: Incorrect", Output);
                Assert.Equal(shown, WatchSequence(0.8f, round));
            }
            foreach (int button in shown) Play($"click SeqButton{button}");
        }
        Assert.Contains("sound: Win", Output);
        Assert.Contains("text CodeText \"1739\"", Screen);
    }

    [Fact]
    public void PuzzlePiecesPickedUpInTheRoomFitOnlyTheirSlots()
    {
        Start("Level3");
        StartMiniGame();
        Play("press escape");
        for (int piece = 1; piece <= 4; piece++) Play($"aim Fragment{piece}", "press e");
        Play("aim Terminal", "press e");
        Assert.Contains("text Piece4 \"Фрагмент 4\"", Screen);

        Vector3 home = PositionOf("Piece1");
        Play("drag Piece1 Slot2");
        // A piece dropped on the wrong slot goes back to the tray, at exactly its starting
        // position.
        Assert.Contains("Piece1 is in PieceTray", Output);
        Assert.Equal(home, PositionOf("Piece1"));

        for (int piece = 1; piece <= 4; piece++) Play($"drag Piece{piece} Slot{piece}");
        Assert.Contains("Piece4 is in Slot4", Output);
        Assert.Contains("text CodeText \"5062\"", Screen);
    }

    [Fact]
    public void ChangedObjectsAreMarkedUntilAllAreFound()
    {
        Start("Level4");
        StartMiniGame();
        // Before Check there is nothing to find, hence 0/0; after Check there are three changes.
        Assert.Contains("text ProgressText \"0/0\"", Screen);
        Play("click CheckButton", "press escape");
        Assert.Contains("text StatusText \"Найдите изменения в помещении\"", Screen);
        Assert.Contains("text ProgressText \"0/3\"", Screen);

        foreach (string item in new[] { "Vase", "Lamp", "Clock", "Picture", "Books" })
        {
            Play($"aim {item}");
            // Only changed items offer the mark prompt, so e is pressed on those alone.
            if (Screen.Contains("E — Отметить изменение")) Play("press e");
        }
        Assert.Contains("text ProgressText \"3/3\"", Screen);
        Assert.Contains("text CodeText \"9315\"", Screen);
    }

    [Fact]
    public void VictoryShowsTheCodeAndContinueClosesTheTerminal()
    {
        Start("Level1");
        StartMiniGame();
        SolveMemory();
        Assert.Contains("text CodeText \"4826\"", Screen);
        // Solving shows the level's code and leaves the keypad unlocked with an empty display.
        Assert.Contains("text KeypadDisplay \"\"", Screen);

        Play("click ContinueButton");
        Assert.Contains("camera PlayerCam, cursor locked", Screen);
    }

    [Fact]
    public void TheKeypadRejectsAWrongCodeAndOpensOnTheRightOne()
    {
        Start("Level1");
        Play("aim Key1");
        Assert.DoesNotContain("PromptText", Screen);
        // While locked, the keypad offers no prompt and shows its locked text.
        Assert.Contains("text KeypadDisplay \"Заблокировано\"", Screen);

        StartMiniGame();
        SolveMemory();
        Play("click ContinueButton");
        Enter("1234");
        Play("wait 1");
        // The wrong-code text appears one second after the fourth digit and clears three seconds
        // later.
        Assert.Contains("text KeypadDisplay \"Не верный код\"", Screen);
        Play("wait 3");
        Assert.Contains("text KeypadDisplay \"\"", Screen);

        Enter("4826");
        Play("wait 1");
        Assert.Contains("text KeypadDisplay \"Проход открыт\"", Screen);
    }

    [Fact]
    public void TheOpenDoorLeadsToTheNextLevel()
    {
        Start("Level1");
        Play("aim Door");
        // The closed door offers no prompt; after the right code it offers the exit, and e loads
        // Level2.
        Assert.DoesNotContain("PromptText", Screen);

        StartMiniGame();
        SolveMemory();
        Play("click ContinueButton");
        Enter("4826");
        Play("wait 1", "aim Door");
        Assert.Contains("text PromptText \"E — Выйти\"", Screen);
        Play("press e", "wait 0.1");
        Assert.StartsWith("scene Level2,", Screen);
    }

    [Fact]
    public void TheMonsterEndsTheGameAndRestartReloadsTheLevel()
    {
        Start("Level1");
        // With the terminal open, the monster catches the player after 47 seconds but by 48.
        Play("aim Terminal", "press e", "wait 47");
        Assert.DoesNotContain("GameOverText", Screen);
        Play("wait 1");
        Assert.Contains("text GameOverText \"Вас поймали\"", Screen);
        Assert.Contains("camera PlayerCam, cursor free", Screen);
        Assert.Contains("sound: GameOver", Output);
        // Escape does not dismiss the game-over screen: the cursor stays free, and w moves
        // nothing.
        Play("press escape", "hold w 0.5");
        Assert.Contains("cursor free", Screen);
        Assert.Equal(0f, PositionOf("Player").z);

        Play("click RestartButton", "wait 0.1");
        // Restart reloads Level1 in its starting state: player camera, locked cursor and no
        // game-over text.
        Assert.StartsWith("scene Level1, camera PlayerCam, cursor locked", Screen);
        Assert.DoesNotContain("GameOverText", Screen);
    }

    [Fact]
    public void TheGlassesOpenTheFinalViewAndCrossfadeToTheFinalTune()
    {
        Start(Scenes.Final);
        Play("aim Glasses", "press e", "hold w 1");
        Assert.Contains("button MenuButton", Screen);
        Assert.Contains("cursor free", Screen);
        Assert.Equal(0f, PositionOf("Player").z);
        // The final tune starts on FinalSpeaker at zero volume; four seconds later it is at 0.5,
        // while the level music has fallen to 0 and stopped.
        Assert.Contains("sound: HappyTune (FinalSpeaker, looping, volume 0.00)", Output);

        Play("wait 4");
        AudioSource music = Game.Find("Music").GetComponent<AudioSource>();
        AudioSource tune = Game.Find("FinalSpeaker").GetComponent<AudioSource>();
        Assert.Equal(0.5f, tune.volume, 3);
        Assert.Equal(0f, music.volume, 3);
        Assert.False(music.isPlaying);

        Play("click MenuButton", "wait 0.1");
        Assert.StartsWith("scene MainMenu,", Screen);
    }

    [Fact]
    public void LeavingASceneShutsItsRootsDownAndDropsTheirSubscriptions()
    {
        Start("Level1");
        // The bus belongs to Level1's RoomRoot and is kept after that scene is left.
        IEventBus bus = Object.FindAnyObjectByType<RoomRoot>().Context.GetService<IEventBus>();
        _ = Object.FindAnyObjectByType<RoomRoot>().TryLoadNextLevel();
        Play("wait 0.1");

        // Events on the old bus reach nothing: Level2 keeps its normal state and no game-over
        // sound plays, so Level1's roots dropped their subscriptions on shutdown.
        bus.Publish(new TerminalOpenEvent());
        bus.Publish(new PlayerCaughtEvent());
        bus.Publish(new GameCompleteEvent());
        Assert.StartsWith("scene Level2, camera PlayerCam, cursor locked", Screen);
        Assert.DoesNotContain("sound: GameOver", Output);
    }
}
