using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep statics (AudioPlayer, ObjPool, LudoChip.onTapped, the frames): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh table of the example's, with nothing of an earlier one still running
/// </summary>
public abstract class TableTest
{
    protected const float Frame = 1 / 30f;
    protected readonly Table table;
    protected readonly LudoBoard board;
    protected readonly LudoPlayer red;
    protected readonly LudoPlayer green;

    protected TableTest()
    {
        Frames.Clear();
        table = new Table();
        board = table.board;
        red = board.players[0];
        green = board.players[1];
        Frames.Run(Frame);
    }

    /// <summary>
    /// Float steps add up inexactly, so Run(1) may take 30 or 31 frames; tests leave slack rather
    /// than count on an exact frame.
    /// </summary>
    protected static void Run(float seconds)
    {
        for (float time = 0; time < seconds; time += Frame)
            Frames.Run(Frame);
    }

    /// <summary>
    /// Stops after 100000 frames, about 55 minutes of game time, so an endless wait returns instead
    /// of hanging, without failing.
    /// </summary>
    protected static void RunUntilIdle()
    {
        for (int i = 0; Frames.Waiting && i < 100000; i++)
            Frames.Run(Frame);
    }

    /// <summary>
    /// Puts a chip on a block as the end of a move does
    /// </summary>
    protected static void Place(LudoChip chip, LudoBoardBlock block)
    {
        chip.alive = true;
        chip.currentBlock = block;
        block.PlaceChip(chip, out _, out _);
    }

    /// <summary>
    /// The block of a player's lane (1 to 5) or its castle (6)
    /// </summary>
    protected LudoBoardBlock Lane(LudoPlayer player, int step)
    {
        // For home id 2 the fork is track[(26 + 37) % 52] = track[11]; each step then follows the
        // last of the block's nextBlocks, and step 0 gives the fork itself.
        LudoBoardBlock block = table.track[(13 * player.homeId + 37) % 52];
        for (int i = 0; i < step; i++)
            block = block.nextBlocks.Last();
        return block;
    }

    protected LudoPlayer StartTwoLocals()
    {
        red.JoinGame(0);
        green.JoinGame(0);
        return board.players[board.turnPlayerIndex];
    }

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // Restored even when the action throws, so later output is not swallowed.
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
