/*
 * Plays a seat automatically by handling its LudoPlayer's events. When the turn starts it rolls
 * after a random delay of 0.5 to 1 second. When several moves are offered it chooses by a fixed
 * priority and plays the choice after a similar delay: reaching a final square, capturing an
 * opponent, landing on a secured square, entering the board, or else a random move. Rolls with
 * zero or one move are settled by LudoPlayer itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    public class LudoPlayerBot : MonoBehaviour
    {
        LudoPlayer player;

        public List<Coroutine> runningCoroutines = new List<Coroutine>();

        void OnEnable()
        {
            if (player == null)
                player = GetComponent<LudoPlayer>();

            // Subscriptions follow the enabled state, so JoinGame and ResetPlayer turn the bot on
            // or off by toggling this component.
            player.TurnStarted += OnTurnStarted;
            player.MultipleMovesAvailable += OnMultipleMovesAvailable;
        }

        void OnDisable()
        {
            player.TurnStarted -= OnTurnStarted;
            player.MultipleMovesAvailable -= OnMultipleMovesAvailable;
        }

        void OnTurnStarted()
        {
            runningCoroutines.Add(StartCoroutine(RollDice_c()));
        }

        IEnumerator RollDice_c()
        {
            // Float Random.Range includes both ends, so the pause is between 0.5 and 1 second.
            yield return new WaitForSeconds(Random.Range(0.5f, 1));
            player.RollDice();
        }

        void OnMultipleMovesAvailable()
        {
            //Any winning chance?
            for (int i = 0; i < player.availableMoves.Count; i++)
            {
                // The last square of a path is where the chip would land.
                LudoBoardBlock finalBlock = player.availableMoves[i].blocks[player.availableMoves[i].blocks.Count - 1];

                if (finalBlock.finalBlock)
                {
                    runningCoroutines.Add(StartCoroutine(MakeMove_c(player.availableMoves[i])));
                    return;
                }
            }

            //Any chances to hit someone?
            for (int i = 0; i < player.availableMoves.Count; i++)
            {
                LudoBoardBlock toBeMoved = player.availableMoves[i].blocks[player.availableMoves[i].blocks.Count - 1];

                if (toBeMoved.placedChips.Count > 0)
                {
                    // An opponent is any chip whose player has another homeId. Secured status is
                    // not checked here, so this rule also picks a secured square holding an
                    // opposing chip.
                    LudoChip chip = toBeMoved.placedChips.Find(x => x.player.homeId != player.homeId);
                    if (chip != null)
                    {
                        runningCoroutines.Add(StartCoroutine(MakeMove_c(player.availableMoves[i])));
                        return;
                    }
                }
            }

            //Any blocks that I'm into?
            for (int i = 0; i < player.availableMoves.Count; i++)
            {
                LudoBoardBlock toBeMoved = player.availableMoves[i].blocks[player.availableMoves[i].blocks.Count - 1];

                if (toBeMoved.secured)
                {
                    runningCoroutines.Add(StartCoroutine(MakeMove_c(player.availableMoves[i])));
                    return;
                }
            }

            //First block first
            for (int i = 0; i < player.availableMoves.Count; i++)
            {
                LudoBoardBlock toBeMoved = player.availableMoves[i].blocks[player.availableMoves[i].blocks.Count - 1];

                // Matches moves that bring a home chip onto the board.
                if (toBeMoved == player.firstBlock)
                {
                    runningCoroutines.Add(StartCoroutine(MakeMove_c(player.availableMoves[i])));
                    return;
                }
            }

            // Integer Random.Range excludes the upper bound, so any listed move can be drawn.
            runningCoroutines.Add(StartCoroutine(MakeMove_c(player.availableMoves[Random.Range(0, player.availableMoves.Count)])));
        }

        IEnumerator MakeMove_c(LudoPlayer.Move move)
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 1));
            player.MakeMove(move);
        }

        public void ResetBot()
        {
            // Stops every delayed roll or move the bot has queued, so they do not fire after a
            // reset.
            for (int i = 0; i < runningCoroutines.Count; i++)
            {
                StopCoroutine(runningCoroutines[i]);
            }
        }
    }
