/*
 * Tests whole game tasks on the fresh table that TableTest builds for each test: joining, rolling,
 * moving, killing, passing the turn, finishing, resetting, sound settings and the menu's mail,
 * share and close actions. Each test starts a task and advances the stubbed frames with Run or
 * RunUntilIdle until the animations it starts have run, then checks the board and players.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test a job, through the scripts as the table joins them
/// </summary>
public class JobTests : TableTest
{
    [Fact]
    public void TheTableStartsReset()
    {
        // The base constructor has already built the table and run one frame, so this checks the
        // state as a new scene would leave it.
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.False(board.gameStarted);
        for (int i = 0; i < 4; i++)
        {
            Assert.True(board.players[i].BeforeJoinElements.activeSelf);
            // Chip 3 stands on its holder as a sample of the chips waiting at home.
            Assert.Equal(board.players[i].chipHolders[3].position, board.players[i].chips[3].transform.position);
        }
    }

    [Fact]
    public void TheSecondJoinStartsTheGameWithOnePlayersTurn()
    {
        // JoinGame's argument picks the controller: 0 enables LudoPlayerLocal and 1 enables
        // LudoPlayerBot, as the check on the enabled components below shows.
        red.JoinGame(0);
        Assert.False(board.gameStarted);
        green.JoinGame(1);

        Assert.True(board.gameStarted);
        Assert.False(green.BeforeJoinElements.activeSelf);
        Assert.True(red.GetComponent<LudoPlayerLocal>().enabled && green.GetComponent<LudoPlayerBot>().enabled);
        // Exactly one of the four players shows its turn marker, and it must be one of the two
        // that joined.
        LudoPlayer turn = Assert.Single(board.players, p => p.OnTurnElements.activeSelf);
        Assert.True(turn == red || turn == green);
        Assert.True(turn.dice.button.gameObject.activeSelf);
        // the turn marker pops in from nothing to its full size
        Assert.Equal(0, turn.OnTurnElements.transform.localScale.x);
        // Half a second is about 15 steps of Frame, enough for the marker to reach full size.
        Run(0.5f);
        Assert.Equal(new Vector3(1, 1, 1), turn.OnTurnElements.transform.localScale);
    }

    [Fact]
    public void EitherJoinedPlayerMayHaveTheFirstTurn()
    {
        int redFirst = 0;
        // ResetBoard clears the previous game so that each of the 600 trials starts from two new
        // joins.
        for (int i = 0; i < 600; i++)
        {
            board.ResetBoard();
            if (StartTwoLocals() == red)
                redFirst++;
        }
        // one in two, not two in three
        Assert.InRange(redFirst, 240, 360);
    }

    [Fact]
    public void ARollShowsTheFaceOfItsNumber()
    {
        int rolled = 0;
        red.dice.Roll(n => rolled = n);
        Run(1);
        Assert.InRange(rolled, 1, 6);
        // The roll's callback and the face sprite, named after the digit, must agree.
        Assert.Equal(rolled.ToString(), red.dice.numberImage.sprite.name);
    }

    [Fact]
    public void ALocalPlayerRollsWithItsDiceAndMovesWithAChipTap()
    {
        LudoPlayer turn = StartTwoLocals();
        turn.dice.OnTapped();
        // Tapping hides the dice button while the roll runs.
        Assert.False(turn.dice.button.gameObject.activeSelf);
        Run(1);
        Assert.InRange(turn.lastRolledNumber, 1, 6);
        RunUntilIdle();

        // The turn is read again because the roll may have passed it to the other player.
        turn = board.players[board.turnPlayerIndex];
        // Moves left over from the real roll are dropped so that the forced 6 offers only its own.
        turn.availableMoves.Clear();
        turn.OnDiceRolled(6);
        // On a 6, every chip at home shows its tap marker.
        Assert.All(turn.chips, c => Assert.True(c.tapElements.activeSelf || c.alive));
        LudoChip home = turn.chips.First(c => !c.alive);
        home.OnTapped();
        RunUntilIdle();
        Assert.Same(turn.firstBlock, home.currentBlock);
        Assert.All(turn.chips, c => Assert.False(c.tapElements.activeSelf));
    }

    [Fact]
    public void AChipWalksItsBlocksAndTheChipsAreSortedAfter()
    {
        LudoChip chip = red.chips[0];
        Place(chip, red.firstBlock);
        // Four steps from red's first block end on track[4], as asserted below, so that block is
        // track[0].
        red.OnDiceRolled(4);
        // After 0.4 s the chip is between blocks and has already left the first block's list.
        Run(0.4f);
        Assert.NotEqual(red.firstBlock.transform.position, chip.transform.position);
        Assert.Empty(red.firstBlock.placedChips);
        RunUntilIdle();

        Assert.Same(table.track[4], chip.currentBlock);
        Assert.Equal(table.track[4].transform.position, chip.transform.position);
        Transform chips = board.sortedChips.transform;
        // Sorting leaves the chips in descending height, the order DepthSortedChildren gives its
        // children.
        for (int i = 1; i < chips.childCount; i++)
            Assert.True(chips.GetChild(i - 1).position.y >= chips.GetChild(i).position.y);
    }

    [Fact]
    public void AKillSendsTheChipHomeWithAParticleAndABonusTurn()
    {
        Place(green.chips[1], table.track[5]);
        Place(red.chips[0], table.track[2]);
        // Three steps from track[2] land on green's chip on track[5]; 0.8 s covers the walk.
        red.OnDiceRolled(3);
        Run(0.8f);

        Assert.Equal(1, red.bonusTurns);
        Assert.True(red.hasClinched);
        Assert.False(green.chips[1].alive);
        Assert.Null(green.chips[1].currentBlock);
        Assert.Equal(green.chipHolders[1].position, green.chips[1].transform.position);
        // The kill leaves one active particle under the board, tinted with the killed player's
        // color.
        Transform particle = Enumerable.Range(0, board.transform.childCount).Select(board.transform.GetChild)
            .Single(t => t.name == "ChipKillParticle" && t.gameObject.activeSelf);
        Assert.Equal(green.color, particle.GetComponent<ParticleSystem>().startColor);
    }

    [Fact]
    public void ASixKeepsTheTurnAndAPlainMovePassesIt()
    {
        LudoPlayer turn = StartTwoLocals();
        LudoPlayer other = turn == red ? green : red;
        turn.OnDiceRolled(6);
        turn.chips[0].OnTapped();
        RunUntilIdle();
        Assert.True(turn.OnTurnElements.activeSelf);

        turn.OnDiceRolled(3);
        RunUntilIdle();
        Assert.True(other.OnTurnElements.activeSelf);
        Assert.False(turn.OnTurnElements.activeSelf);
    }

    [Fact]
    public void AFinishingPlayerGetsItsCrownAndTheBoardEndsTheGame()
    {
        StartTwoLocals();
        // Chips may enter the lane only after a kill, so one is set here.
        red.hasClinched = true;
        for (int i = 0; i < 3; i++)
            Place(red.chips[i], Lane(red, 6));
        Place(red.chips[3], Lane(red, 5));
        // The chip on lane block 5 reaches the castle with the 1, which finishes red's four chips.
        red.OnDiceRolled(1);
        RunUntilIdle();

        Assert.False(board.gameStarted);
        // With red finished only green is left, so green is ranked second and the game ends.
        Assert.Equal(new[] { red, green }, board.winners);
        Assert.False(red.playing || green.playing);
        // Program.Crown looks up the crown placed for a player.
        Transform crown = Program.Crown(red);
        Assert.Equal(red.profilePic.transform.position, crown.position);
        Assert.True(crown.GetChild(0).gameObject.activeSelf);
        Assert.False(crown.GetChild(1).gameObject.activeSelf);
        // the rank drops in from above
        Assert.Equal(Vector3.zero, crown.GetChild(0).localPosition);
        Assert.True(Program.Crown(green).GetChild(3).gameObject.activeSelf);
    }

    [Fact]
    public void BotsPlayByThemselves()
    {
        red.JoinGame(1);
        green.JoinGame(1);
        // 30 seconds is enough for each bot to roll at least once with no tap.
        Run(30);
        Assert.NotEqual(0, red.lastRolledNumber);
        Assert.NotEqual(0, green.lastRolledNumber);
    }

    [Fact]
    public void ResetBoardClearsAGame()
    {
        StartTwoLocals();
        // The roll is given to red directly, whichever player holds the turn.
        red.OnDiceRolled(6);
        red.chips[0].OnTapped();
        RunUntilIdle();
        red.SetAsWinner(1);
        Transform crown = Program.Crown(red);
        board.ResetBoard();

        Assert.False(board.gameStarted || red.playing);
        Assert.Equal(0, board.totalPlayers);
        Assert.True(red.BeforeJoinElements.activeSelf);
        Assert.False(red.OnTurnElements.activeSelf || crown.gameObject.activeSelf);
        Assert.Null(red.chips[0].currentBlock);
        Assert.Equal(red.chipHolders[0].position, red.chips[0].transform.position);
        // the local player no longer listens to its dice
        red.dice.OnTapped();
        Run(1);
        // No roll took place, so the last rolled number stays at its reset value.
        Assert.Equal(0, red.lastRolledNumber);
    }

    [Fact]
    public void ASoundToggleIsRememberedAndPlayGoesThroughTheStreams()
    {
        // The setting is stored before a second Table is built so that the new table reads it; the
        // stub keeps it in a file that outlives the test, hence the restore in finally.
        AudioPlayer.SetStreamActive(AudioPlayer.Streams.Sfx, false);
        try
        {
            // Starts and coroutines left by the base table are dropped before building the second
            // one.
            Frames.Clear();
            new Table();
            Assert.False(AudioPlayer.GetStreamActive(AudioPlayer.Streams.Sfx));
            Assert.True(AudioPlayer.streams[AudioPlayer.Streams.Sfx].source.mute);
            // A muted stream prints nothing.
            Assert.Equal("", Output(() => AudioPlayer.Play(AudioPlayer.Streams.Sfx, "Dice")));
        }
        finally
        {
            AudioPlayer.SetStreamActive(AudioPlayer.Streams.Sfx, true);
        }
        Assert.Equal("sound: Dice", Output(() => AudioPlayer.Play(AudioPlayer.Streams.Sfx, "Dice")).Trim());
        Assert.Equal("sound: MoveMade", Output(() => AudioPlayer.Play(AudioPlayer.Streams.Music, "MoveMade")).Trim());
        // Playing on the Music stream also sets its source's clip.
        Assert.Equal("MoveMade", AudioPlayer.streams[AudioPlayer.Streams.Music].source.clip.name);
        // An unknown clip name plays nothing.
        Assert.Equal("", Output(() => AudioPlayer.Play(AudioPlayer.Streams.Sfx, "Unknown")));
    }

    [Fact]
    public void MailUsAndShareGameSendTheirTexts()
    {
        // NativeBridge prints the mail and the shared text, so the captured output shows what
        // would be sent.
        Assert.Contains("feedback@studio.example", Output(board.MailUs));
        Assert.Contains("https://play.google.com/store/apps/details?id=com.example.ludo", Output(board.ShareGame));
    }

    [Fact]
    public void CloseGameQuitsTheApp()
    {
        bool quit = false;
        Action quitting = () => quit = true;
        Application.quitting += quitting;
        board.CloseGame();
        // The handler is removed before asserting so that later tests do not keep it.
        Application.quitting -= quitting;
        Assert.True(quit);
    }
}
