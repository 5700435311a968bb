/*
 * Tests the rules that the game's tasks rely on: when a chip may enter the board, turn into its
 * lane or enter the castle, when the turn passes, which chips a landing kills, the bot's choice
 * among moves, how chips share a block, how the object pool reuses instances and how position
 * animations follow their reference points.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on
/// </summary>
public class RuleTests : TableTest
{
    [Fact]
    public void AChipEntersOnlyOnASixOrAOne()
    {
        // Rolls of 2 to 5 offer no move while all of red's chips are still at home.
        for (int number = 2; number <= 5; number++)
        {
            red.OnDiceRolled(number);
            Assert.Empty(red.availableMoves);
        }
        foreach (int number in new[] { 1, 6 })
        {
            // Moves are cleared before each roll so the check sees only that roll's moves.
            red.availableMoves.Clear();
            red.OnDiceRolled(number);
            Assert.Equal(red.chips, red.availableMoves.Select(m => m.chip));
            // Each chip gets one move, a single step onto its first block.
            Assert.All(red.availableMoves, m => Assert.Equal(new[] { red.firstBlock }, m.blocks));
        }
    }

    [Fact]
    public void AChipPassesAnotherPlayersLaneAndEntersItsOwnOnlyAfterAKill()
    {
        // Lane's formula puts the lane turn-off for homeId 2 at (26 + 37) % 52 = 11, inside this
        // walk, yet red's chip stays on the track.
        Place(red.chips[0], table.track[10]);
        red.OnDiceRolled(3);
        RunUntilIdle();
        Assert.Same(table.track[13], red.chips[0].currentBlock);

        Place(red.chips[0], table.track[49]);
        red.OnDiceRolled(3);
        // Without a kill the chip may not turn into its lane, so the roll offers no move.
        Assert.Empty(red.availableMoves);

        red.hasClinched = true;
        red.OnDiceRolled(3);
        RunUntilIdle();
        // Three steps from track[49] end on red's second lane block.
        Assert.Same(Lane(red, 2), red.chips[0].currentBlock);
    }

    [Fact]
    public void OnlyAnExactRollEntersTheCastleAndItGivesABonus()
    {
        red.hasClinched = true;
        Place(red.chips[0], Lane(red, 3));
        // From lane block 3 a roll of 4 would reach 7, past the castle at 6, so no move is
        // offered.
        red.OnDiceRolled(4);
        Assert.Empty(red.availableMoves);

        red.OnDiceRolled(3);
        // 0.8 s covers the three steps into the castle.
        Run(0.8f);
        Assert.Same(Lane(red, 6), red.chips[0].currentBlock);
        Assert.Equal(1, red.bonusTurns);
    }

    [Fact]
    public void NoMovePassesTheTurnAndDropsTheBonus()
    {
        LudoPlayer turn = StartTwoLocals();
        turn.bonusTurns = 1;
        turn.OnDiceRolled(3);
        // The bonus is lost as soon as the roll offers no move, before any frame runs.
        Assert.Equal(0, turn.bonusTurns);
        RunUntilIdle();
        Assert.False(turn.OnTurnElements.activeSelf);
    }

    [Fact]
    public void ASecuredBlockKillsNobodyAndAnUnsecuredOneEveryOtherPlayersChip()
    {
        LudoPlayer yellow = board.players[2];
        Place(green.chips[0], table.track[8]);
        Place(red.chips[0], table.track[8]);
        // Green's chip survives red landing beside it, so track[8] is a secured block.
        Assert.True(green.chips[0].alive);

        // These chips are added directly so that placing them kills nobody.
        foreach (LudoChip chip in new[] { green.chips[1], yellow.chips[0], red.chips[1] })
        {
            chip.alive = true;
            chip.currentBlock = table.track[5];
            table.track[5].placedChips.Add(chip);
        }
        string sound = Output(() => Place(red.chips[2], table.track[5]));
        // Red's chip 2 kills green's and yellow's chips but leaves red's own chip 1 beside it.
        Assert.Equal(new[] { red.chips[1], red.chips[2] }, table.track[5].placedChips);
        Assert.False(green.chips[1].alive || yellow.chips[0].alive);
        Assert.Contains("sound: ChipKilled2", sound);
    }

    /// <summary>
    /// The bot's choice on a roll of 1 among a move into the castle, onto another's chip, onto a secured block
    /// and onto its first block, each case taking away the choice before it
    /// </summary>
    [Theory]
    [InlineData(0, true, true, true, true)]
    [InlineData(1, false, true, true, true)]
    [InlineData(2, false, false, true, false)]
    [InlineData(3, false, false, false, true)]
    public void TheBotPrefersTheCastleThenAHitThenASecuredBlockThenItsFirstBlock(int chosen, bool castle, bool hit, bool secured, bool home)
    {
        // Red joins as a bot so it picks the move by itself.
        red.JoinGame(1);
        red.hasClinched = true;
        // The first block is secured only in the rows where a secured block is offered.
        red.firstBlock.secured = secured;
        // Lane block 5 plus the roll of 1 reaches the castle; track[29] gives a plain move
        // instead.
        Place(red.chips[0], castle ? Lane(red, 5) : table.track[29]);
        // From track[4] the roll of 1 lands on green's chip on track[5]; track[31] gives a plain
        // move.
        Place(red.chips[1], table.track[hit ? 4 : 31]);
        Place(green.chips[0], table.track[5]);
        // From track[7] the roll reaches track[8], the secured block of the test above; track[40]
        // gives a plain move.
        Place(red.chips[2], table.track[secured ? 7 : 40]);
        // Placing chip 3 on the board leaves no chip at home to enter the first block.
        if (!home)
            Place(red.chips[3], table.track[42]);
        LudoBoardBlock[] before = red.chips.Select(c => c.currentBlock).ToArray();

        red.OnDiceRolled(1);
        // 1.5 s lets the chosen move finish before the blocks are compared.
        Run(1.5f);
        // Exactly one chip, the expected one, has changed block.
        Assert.Equal(new[] { chosen }, Enumerable.Range(0, 4).Where(i => red.chips[i].currentBlock != before[i]));
    }

    [Fact]
    public void ChipsSharingABlockAreLaidOutApart()
    {
        LudoBoardBlock block = table.track[3];
        // GridPositions lays chips out in rows of the given column count, one unit apart and
        // centred on the block: 5 chips in 3 columns fill a row of 3 at y −0.5 and a row of 2 at y
        // 0.5.
        Assert.Equal(new[] { new Vector3(-0.5f, 0), new Vector3(0.5f, 0) }, block.GridPositions(2, 2));
        Assert.Equal(new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f) }, block.GridPositions(3, 2));
        Assert.Equal(new Vector3(0.5f, 0.5f), block.GridPositions(4, 2)[3]);
        Assert.Equal(new[] { new Vector3(-1, -0.5f), new Vector3(0, -0.5f), new Vector3(1, -0.5f), new Vector3(-1, 0.5f), new Vector3(0, 0.5f) }, block.GridPositions(5, 3));

        Place(red.chips[0], block);
        Place(red.chips[1], block);
        // The second chip takes the second grid place, 0.5 to the right of the centre.
        Assert.Equal(block.transform.position + new Vector3(0.5f, 0), red.chips[1].transform.position);
        block.RemoveChip(red.chips[1]);
        // With one chip left it goes back to the block's centre.
        Assert.Equal(block.transform.position, red.chips[0].transform.position);
    }

    [Fact]
    public void ThePoolReusesADespawnedInstance()
    {
        Transform first = ObjPool.Spawn("common", "ChipKillParticle", Vector3.zero, board.transform);
        Transform second = ObjPool.Spawn("common", "ChipKillParticle", Vector3.zero, board.transform);
        Assert.NotSame(first, second);
        ObjPool.Despawn("common", first);
        // A second despawn of the same instance leaves the pool working, as the spawns below show.
        ObjPool.Despawn("common", first);
        Assert.False(first.gameObject.activeSelf);

        // The reused instance takes the new position and parent.
        Assert.Same(first, ObjPool.Spawn("common", "ChipKillParticle", new Vector3(3, 4), red.transform));
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(new Vector3(3, 4), first.position);
        Assert.Same(red.transform, first.parent);
        // With first in use again, the pool must make another instance.
        Assert.NotSame(first, ObjPool.Spawn("common", "ChipKillParticle", Vector3.zero, board.transform));
    }

    [Fact]
    public void AnAnimationTakesReferencesInEitherSpaceLoopsAndStops()
    {
        Transform parent = new GameObject("parent").transform;
        parent.position = new Vector3(10, 0);
        AnimatePosition global = Animate(parent, AnimateTransform.Space.Global, false);
        AnimatePosition local = Animate(parent, AnimateTransform.Space.Local, true);
        Run(0.5f);
        // The global animation uses its references' world positions, 11 and 13 from the parent at
        // 10, so midway it lies strictly between them.
        Assert.InRange(global.transform.position.x, 11.01f, 12.99f);
        Run(0.6f);
        // After 1.1 s the non-looping animation stays at its end.
        Assert.Equal(new Vector3(13, 0), global.transform.position);
        // The local one uses the local positions 1 and 3 and, looping, has started over.
        Assert.InRange(local.transform.position.x, 1, 2);

        local.Stop();
        Vector3 stopped = local.transform.position;
        Run(0.5f);
        Assert.Equal(stopped, local.transform.position);
        // Nothing waits: the global animation ended and the local one was stopped.
        Assert.False(Frames.Waiting);
    }

    /// <summary>
    /// An animation from a child of parent at 1 to another at 3, their local places, over a second
    /// </summary>
    static AnimatePosition Animate(Transform parent, AnimateTransform.Space space, bool loop)
    {
        GameObject target = new GameObject("target");
        // The target stays inactive until both reference points are set and placed.
        target.SetActive(false);
        AnimatePosition animation = target.AddComponent<AnimatePosition>();
        animation.space = space;
        animation.loop = loop;
        animation.startPoint = new AnimateTransform.KeyPoint() { m_valRef = new GameObject("from").transform };
        animation.endPoint = new AnimateTransform.KeyPoint() { m_valRef = new GameObject("to").transform };
        animation.startPoint.m_valRef.SetParent(parent, false);
        animation.startPoint.m_valRef.localPosition = new Vector3(1, 0);
        animation.endPoint.m_valRef.SetParent(parent, false);
        animation.endPoint.m_valRef.localPosition = new Vector3(3, 0);
        target.SetActive(true);
        return animation;
    }
}
