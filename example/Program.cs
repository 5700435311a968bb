/*
 * Reads commands from the console, turns each into a tap on a player's join buttons, dice or chip,
 * or into a call on the board or the audio, then runs frames of game time and prints the table.
 * Main builds the Table first. Switching the table's root on queues the Starts, so RunFrames runs
 * once before the first Print. A tap goes through only while the object it taps is active in the
 * hierarchy. Otherwise Tap returns a refusal and nothing is called. Quitting comes back through
 * Application.quitting, which sets the flag that ends the loop.
 */
using System;
using System.Linq;
using UnityEngine;

    /// <summary>
    /// Does Unity's part for the game: builds the table as the scene would, passes the typed taps to the scripts
    /// and runs frames in game time until nothing waits, so that bots play their turns
    /// </summary>
    public static class Program
    {
        const float FrameTime = 1 / 30f;
        /// <summary>
        /// That is two hours, or 216000 frames at 1/30 s, as a cap on one RunFrames, so a coroutine
        /// that keeps waiting can't hold the prompt forever.
        /// </summary>
        const float MaxGameTime = 2 * 60 * 60;
        const string Usage = "commands: join P local|bot, dice P, chip P N, music on|off, sfx on|off, reset, mail, share, quit (P 1 to 4, N 1 to 4); taps split by commas are made together";

        public static void Main()
        {
            Table table = new Table();
            bool quit = false;
            // The handler sets the local quit, which the loop reads after the taps of a line.
            Application.quitting += () => quit = true;
            Console.WriteLine(Usage);
            RunFrames();
            Print(table.board);

            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                //Taps on one line, split by commas, are made at the same moment
                foreach (string tap in line.Split(','))
                {
                    string refused = Tap(table.board, tap.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    if (refused != null)
                        Console.WriteLine(refused);
                }
                // Later taps on the same line have already been made, but no frames run and
                // nothing is printed once quitting has been raised.
                if (quit)
                    break;
                RunFrames();
                Print(table.board);
            }
        }

        static void RunFrames()
        {
            // time counts only this call's frames; Time.time keeps growing across calls.
            for (float time = 0; Frames.Waiting && time < MaxGameTime; time += FrameTime)
            {
                Frames.Run(FrameTime);
            }
        }

        /// <summary>
        /// Makes the tap that the command names; says why when the screen doesn't show what it taps
        /// </summary>
        static string Tap(LudoBoard board, string[] words)
        {
            string command = words.Length > 0 ? words[0] : "";
            // A missing, non-numeric or out-of-range player number gives null, so join, dice and
            // chip fall through to Usage.
            LudoPlayer player = words.Length > 1 && int.TryParse(words[1], out int p) && p >= 1 && p <= 4 ? board.players[p - 1] : null;
            // The option is the third word if there is one, else the second: "music on" gives
            // "on", and "chip 2 3" gives "3".
            string option = words.Length > 2 ? words[2] : words.Length > 1 ? words[1] : "";

            if (command == "join" && player != null && (option == "local" || option == "bot"))
            {
                if (!player.BeforeJoinElements.activeInHierarchy)
                    return "refused: " + player.name + " can't join now";
                // local is passed as 0 and bot as 1.
                player.JoinGame(option == "local" ? 0 : 1);
            }
            else if (command == "dice" && player != null)
            {
                if (!player.dice.button.gameObject.activeInHierarchy)
                    return "refused: " + player.name + "'s dice can't be tapped now";
                player.dice.OnTapped();
            }
            else if (command == "chip" && player != null && int.TryParse(option, out int n) && n >= 1 && n <= 4)
            {
                if (!player.chips[n - 1].tapElements.activeInHierarchy)
                    return "refused: " + player.chips[n - 1].name + " can't be tapped now";
                player.chips[n - 1].OnTapped();
            }
            else if ((command == "music" || command == "sfx") && (option == "on" || option == "off"))
                AudioPlayer.SetStreamActive(command == "music" ? AudioPlayer.Streams.Music : AudioPlayer.Streams.Sfx, option == "on");
            else if (command == "reset")
                board.ResetBoard();
            else if (command == "mail")
                board.MailUs();
            else if (command == "share")
                board.ShareGame();
            else if (command == "quit")
                board.CloseGame();
            else
                return Usage;
            // null means the tap was made; Main prints only refusals.
            return null;
        }

        static void Print(LudoBoard board)
        {
            foreach (LudoPlayer player in board.players)
            {
                // The kind is whichever controller is enabled; Table adds both disabled, so this
                // is empty until one is switched on.
                string type = player.GetComponent<LudoPlayerLocal>().enabled ? "local" : player.GetComponent<LudoPlayerBot>().enabled ? "bot" : "";
                string state = player.BeforeJoinElements.activeSelf ? "not joined" : "joined " + type + (player.playing ? ", playing" : ", not playing");
                if (player.OnTurnElements.activeSelf)
                    state += ", its turn";
                // The face is the sprite's name, "1" to "6" as Table names them.
                if (player.dice.numberImage.sprite != null)
                    state += ", dice " + player.dice.numberImage.sprite.name;
                // A chip with no block is shown at its home holder of the same index.
                string chips = string.Join(", ", player.chips.Select((chip, i) => (i + 1) + " " + (chip.currentBlock != null ? chip.currentBlock.name : player.chipHolders[i].name) + (chip.tapElements.activeSelf ? " (tap)" : "")));
                Transform crown = Crown(player);
                // Each active child of the crown counts as a rank; Table gives the crown four,
                // rank 1 to 4.
                for (int r = 0; crown != null && r < crown.childCount; r++)
                {
                    if (crown.GetChild(r).gameObject.activeSelf)
                        chips += "; crown, rank " + (r + 1);
                }
                Console.WriteLine(player.name + ": " + state + "; chips " + chips);
            }
            // The game counts as over once it has stopped with at least one winner.
            Console.WriteLine("music " + (AudioPlayer.GetStreamActive(AudioPlayer.Streams.Music) ? "on" : "off") + ", sfx " + (AudioPlayer.GetStreamActive(AudioPlayer.Streams.Sfx) ? "on" : "off") + (!board.gameStarted && board.winners.Count > 0 ? "; the game is over" : ""));
        }

        /// <summary>
        /// The crown that a player wears once it has finished, if any
        /// </summary>
        public static Transform Crown(LudoPlayer player)
        {
            for (int i = 0; i < player.transform.childCount; i++)
            {
                Transform child = player.transform.GetChild(i);
                // An inactive Crown is skipped, such as one that Despawn has switched off in
                // place.
                if (child.name == "Crown" && child.gameObject.activeSelf)
                    return child;
            }
            return null;
        }
    }
