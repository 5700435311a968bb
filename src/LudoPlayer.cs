/*
 * Holds one seat's chips, dice and turn state, and works out its legal moves. The board activates
 * a turn, the local or bot controller calls RollDice, and OnDiceRolled gathers moves. A 1 or 6
 * lets a chip at home enter on firstBlock, and each chip on the board gets the exact path the roll
 * would take. With no move the turn ends, a single move is played at once, and several are offered
 * through tappable chips and MultipleMovesAvailable. OnMoveComplete banks any bonus turn and,
 * after a one-second delay, hands control back to the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


    public class LudoPlayer : MonoBehaviour
    {
        public List<LudoChip> chips = new List<LudoChip>();
        public LudoBoard board;
        public Color color;
        public int homeId;
        public bool playing;
        public Transform[] chipHolders;
        public LudoBoardBlock firstBlock;
        public bool hasClinched;
        public Dice dice;
        public Image profilePic;

        public GameObject OnTurnElements;
        public GameObject BeforeJoinElements;

        /// <summary>
        /// Extra turns still owed to this seat; the board spends one per ActivateNewTurn before
        /// advancing.
        /// </summary>
        public int bonusTurns;

        public int lastRolledNumber;
        [System.Serializable]
        public class Move
        {
            public LudoChip chip;
            public List<LudoBoardBlock> blocks = new List<LudoBoardBlock>();
        }

        public List<Move> availableMoves = new List<Move>();

        Transform spawnedCrown;

        public void JoinGame(int playerType)
        {
            // playerType 0 enables human input and 1 enables the bot. Any other value enables
            // neither.
            GetComponent<LudoPlayerLocal>().enabled = (playerType == 0);
            GetComponent<LudoPlayerBot>().enabled = (playerType == 1);

            playing = true;
            board.OnPlayerJoinedGame();
            BeforeJoinElements.SetActive(false);

        }

        public event Action TurnStarted;

        public void ActivateTurn(bool active)
        {
            OnTurnElements.SetActive(active);
            dice.SetTappable(active);
            if (active && TurnStarted != null)
                TurnStarted();

            // The alert plays for every seat being toggled, active or not.
            AudioPlayer.Play(AudioPlayer.Streams.Sfx, "TurnAlert");
        }

        public void RollDice()
        {
            dice.Roll(OnDiceRolled);
            // Hiding the dice button at once means a second tap cannot start another roll.
            dice.SetTappable(false);
        }

        public event Action MultipleMovesAvailable;

        public void OnDiceRolled(int number)
        {
            lastRolledNumber = number;

            // A six banks a bonus turn before the moves are counted. The bonus is cleared again
            // below if no move is possible.
            if (number == 6)
                bonusTurns++;

            if (number == 6 || number == 1)
            {
                for (int i = 0; i < chips.Count; i++)
                {
                    // Only chips at home can enter, and their path is the single square
                    // firstBlock.
                    if (chips[i].alive == false && chips[i].currentBlock == null)
                    {
                        availableMoves.Add(new Move() { chip = chips[i], blocks = { firstBlock } });
                    }
                }
            }                       

            for (int i = 0; i < chips.Count; i++)
            {
                if (chips[i].alive)
                {
                    List<LudoBoardBlock> blocks = new List<LudoBoardBlock>();
                    // Walks one square per pip. At each fork the player's own lane is taken first,
                    // then a shared square with homeId 0, so other players' lanes are never
                    // entered.
                    for (int j = 0; j < lastRolledNumber; j++)
                    {
                        LudoBoardBlock curBlock = null;
                        LudoBoardBlock nxtBlock = null;

                        if (blocks.Count == 0)
                        {
                            curBlock = chips[i].currentBlock;
                        }
                        else
                        {
                            curBlock = blocks[blocks.Count - 1];
                        }

                        for (int k = 0; k < curBlock.nextBlocks.Count; k++)
                        {
                            if(curBlock.nextBlocks[k].homeId == homeId)
                            {
                                 nxtBlock = curBlock.nextBlocks[k];
                                break;
                            }
                            else if (curBlock.nextBlocks[k].homeId == 0)
                            {
                                nxtBlock = curBlock.nextBlocks[k];
                            }
                        }

                        // The walk stops at the end of the track, or at the home lane before the
                        // player has made a capture.
                        if (nxtBlock == null)
                            break;
                        else if (nxtBlock.homeId == homeId && hasClinched == false)
                            break;

                        blocks.Add(nxtBlock);
                    }

                    // Only exact-length paths count. For example, a roll of 4 with two squares
                    // left yields two blocks, so that chip gets no move.
                    if (blocks.Count == lastRolledNumber)
                        availableMoves.Add(new Move() { chip = chips[i], blocks = blocks });
                }
            }

            // Without a move, banked bonus turns are cleared, so even an unplayable six passes the
            // turn.
            if (availableMoves.Count == 0)
            {
                bonusTurns = 0;
                FinishTurn();
            }
            else if(availableMoves.Count == 1)
            {
                MakeMove(availableMoves[0]);
            }
            else
            {
                for (int i = 0; i < availableMoves.Count; i++)
                {
                    availableMoves[i].chip.SetTappable(true);
                }

                if (MultipleMovesAvailable != null)
                    MultipleMovesAvailable();
            }
        }

        public void MakeMove(Move move)
        {
            move.chip.Move(move.blocks);
            // Pending moves are cleared and all chips made untappable as soon as a move starts, so
            // further chip taps find nothing.
            availableMoves.Clear();
            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].SetTappable(false);
            }

            AudioPlayer.Play(AudioPlayer.Streams.Sfx, "MoveMade");
        }

        public void OnMoveComplete(bool gotBonusTurn)
        {
            // A capture or an arrival adds one banked turn.
            if (gotBonusTurn)
                bonusTurns++;

            FinishTurn();
            board.sortedChips.UpdateSiblings();
        }

        public void FinishTurn()
        {
            StartCoroutine(FinishTurn_c());
        }

        IEnumerator FinishTurn_c()
        {
            // The board hears of the finished turn one second later, so the next turn starts after
            // that pause.
            yield return new WaitForSeconds(1);
            board.OnPlayerFinishedTurn();
        }

        public void FinishGame()
        {
            // playing is cleared before the board is told, so its round-robin and its finish-all
            // loop skip this seat.
            playing = false;
            bonusTurns = 0;
            board.OnPlayerFinishedGame(this);
        }

        public void SetAsWinner(int rank)
        {
            if(spawnedCrown != null)
            {
                ObjPool.Despawn("common", spawnedCrown);
                spawnedCrown = null;
            }

            // Ranks 1 to 4 show a crown with only the matching child active. Rank 0, used by
            // ResetPlayer, just removes the crown.
            if (rank > 0 && rank < 5)
            {
                spawnedCrown = ObjPool.Spawn("common", "Crown", profilePic.transform.position, this.transform);
                //Hide child crown based on the index
                for (int i = 0; i < spawnedCrown.childCount; i++)
                {
                    spawnedCrown.GetChild(i).gameObject.SetActive(i == (rank - 1));
                }
            }
        }

        public void ResetPlayer()
        {
            // The bot's queued rolls and moves are stopped before both controllers are disabled.
            GetComponent<LudoPlayerBot>().ResetBot();

            GetComponent<LudoPlayerBot>().enabled = false;
            GetComponent<LudoPlayerLocal>().enabled = false;
            BeforeJoinElements.SetActive(true);
            OnTurnElements.SetActive(false);
            playing = false;
            lastRolledNumber = 0;
            bonusTurns = 0;
            availableMoves.Clear();
            SetAsWinner(0);
            hasClinched = false;

            for (int i = 0; i < chips.Count; i++)
            {
                chips[i].ResetChip();
            }
        }
    }
