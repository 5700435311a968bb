/*
 * Runs the turn order and the finishing order. Players join one by one, and at the second join the
 * board picks a random player and calls ActivateNewTurn. After each finished turn, ActivateNewTurn
 * either spends the current player's banked bonus turn or advances round-robin to the next player
 * still playing. Finished players are appended to winners and ranked; when only one joined player
 * remains unfinished, that player is finished too. ResetBoard returns all players and counters to
 * the pre-join state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


    public class LudoBoard : MonoBehaviour
    {
        public List<LudoPlayer> players = new List<LudoPlayer>();
        public List<LudoPlayer> winners = new List<LudoPlayer>();

        public int turnPlayerIndex;

        public bool gameStarted;

        public int totalPlayers;

        public DepthSortedChildren sortedChips;

        void Start()
        {
            // Keeps the device screen from dimming during play.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;            
            ResetBoard();
        }

        public void OnPlayerJoinedGame()
        {
            // totalPlayers counts joins; it later decides both the last rank and when the
            // remaining player is forced to finish.
            totalPlayers++;

            if (!gameStarted)
            {
                winners.Clear();
                int parts = 0;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].playing)
                        parts++;
                }

                // The game starts once two seats are playing. Later joins only raise totalPlayers,
                // because gameStarted is already set.
                if(parts > 1)
                {
                    StartGame();
                } 
            }

            AudioPlayer.Play(AudioPlayer.Streams.Sfx, "PlayerJoined");
        }

        public void StartGame()
        {
            gameStarted = true;
            List<LudoPlayer> playing = players.FindAll(x => x.playing);
            // A random entry of the playing subset is mapped back to its index in players, which
            // is the index TogglePlayersTurn compares against.
            turnPlayerIndex = players.IndexOf(playing[UnityEngine.Random.Range(0, playing.Count)]);
            // ActivateNewTurn advances past turnPlayerIndex before activating anyone, so the first
            // turn goes to the next playing seat after the picked one.
            ActivateNewTurn();
        }

        public void ActivateNewTurn()
        {
            // Each banked bonus turn re-activates the same player without advancing the index.
            if(players[turnPlayerIndex].bonusTurns > 0)
            {
                players[turnPlayerIndex].bonusTurns--;
                TogglePlayersTurn();
                return;
            }

            // The search takes at most players.Count steps with wrap-around. For example, with
            // four seats and index 3 it tries 0, 1, 2 and then 3, so the current player is reached
            // last and only if still playing.
            for (int i = 0; i < players.Count; i++)
            {
                turnPlayerIndex++;
                if (turnPlayerIndex >= players.Count)
                {
                    turnPlayerIndex = 0;
                }
                if (players[turnPlayerIndex].playing)
                {
                    TogglePlayersTurn();
                        return;
                }
            }

            // Game is finished
            GameFinished();
        }

        public void TogglePlayersTurn()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].ActivateTurn(turnPlayerIndex == i);
            }
        }        

        public void OnPlayerFinishedTurn()
        {
            ActivateNewTurn();
        }

        /// <summary>
        /// Waiting for winners to claim positions
        /// </summary>
        public void OnPlayerFinishedGame(LudoPlayer player)
        {
            winners.Add(player);

            // When every joined player has finished, the last one gets rank 4 regardless of how
            // many joined; otherwise the rank is the finishing position.
            if (winners.Count == totalPlayers)
            {
                player.SetAsWinner(4);
            }
            else
            {
                player.SetAsWinner(winners.Count);
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "PlayerFinished");
            }


            // With three joined and two finished, the one left is finished here. Its FinishGame
            // re-enters this method and adds it as the last winner, and the players who are
            // already finished are skipped because their playing flag is clear.
            if (winners.Count == totalPlayers - 1)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].playing)
                    {
                        players[i].FinishGame();
                    }
                }
            }
        }

        public void GameFinished()
        {
            gameStarted = false;
        }

        /// <summary>
        /// Players are reset first, then the board counters, so a new round starts from fresh
        /// joins.
        /// </summary>
        public void ResetBoard()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].ResetPlayer();                
            }

            gameStarted = false;
            winners.Clear();
            totalPlayers = 0;
            turnPlayerIndex = 0;
        }

        public void CloseGame()
        {
            Application.Quit();
        }

        public void MailUs()
        {
            NativeBridge.SendEmail("feedback@studio.example", "Ludo Feedback", string.Empty);
        }

        public void ShareGame()
        {
            NativeBridge.ShareText("Download Ludo from Brarebex :: https://play.google.com/store/apps/details?id=com.example.ludo");
        }        
    }
