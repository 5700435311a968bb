/*
 * Builds the object tree that the game's scripts read: a board with a looped 52-block track, and
 * four players. Each player has a six-block lane into its castle, four chips with home holders, a
 * dice, and turn and join markers. Audio streams and clips and an object pool holding a kill
 * particle and a crown follow. All of it is made under an inactive root, so no behaviour gets
 * OnEnable or Start before its fields are filled. Switching the root on at the end sends them in
 * one pass. Positions come from Cell, which lays out one player's quarter and turns it for the
 * others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// The table as the game's scene holds it, built in code under an inactive root that is switched on at the end
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Index p gives the player's object name and homeId p + 1.
        /// </summary>
        public static readonly string[] Colours = { "red", "green", "yellow", "blue" };
        /// <summary>
        /// Each key gets a clip of the same name, so the stub's printed sound lines show the key.
        /// </summary>
        public static readonly string[] Sounds = { "Dice", "PlayerJoined", "PlayerFinished", "TurnAlert", "MoveMade", "ChipUnlocked", "ChipKilled", "ChipKilled2", "ChipFinished" };

        public GameObject root = new GameObject("Table");
        public LudoBoard board;
        public List<LudoBoardBlock> track = new List<LudoBoardBlock>();

        public Table()
        {
            root.SetActive(false);
            board = Add<LudoBoard>("Board", root.transform);
            board.sortedChips = Add<DepthSortedChildren>("Chips", root.transform);

            //52 shared blocks in a loop, a quarter of the cross for each player
            for (int i = 0; i < 52; i++)
            {
                // j is the place within the quarter, 0 to 12.
                int j = i % 13;
                track.Add(Add<LudoBoardBlock>("track " + (i + 1), board.transform));
                // j 0 to 4 runs x 1 to 5 on row 6, j 5 to 10 runs up column 6 from row 5 to 0, and
                // j 11 and 12 go to (7,0) and (8,0). Block 13 is Cell(1,1,6), which turns to (8,1)
                // and so continues the path.
                track[i].transform.position = Cell(i / 13, j < 5 ? 1 + j : j < 11 ? 6 : j - 4, j < 5 ? 6 : j < 11 ? 10 - j : 0);
                if (i > 0)
                    track[i - 1].nextBlocks.Add(track[i]);
            }
            // Closes the loop from the last block back to the first.
            track[51].nextBlocks.Add(track[0]);

            Color[] colors = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(1, 1, 0), new Color(0, 0, 1) };
            Sprite[] faces = new Sprite[6];
            for (int i = 0; i < 6; i++)
            {
                // Named "1" to "6", which Print shows as the dice face.
                faces[i] = new Sprite() { name = (i + 1).ToString() };
            }

            for (int p = 0; p < 4; p++)
            {
                LudoPlayer player = Add<LudoPlayer>(Colours[p], root.transform);
                player.gameObject.AddComponent<LudoPlayerLocal>().enabled = false;
                player.gameObject.AddComponent<LudoPlayerBot>().enabled = false;
                player.board = board;
                player.homeId = p + 1;
                player.color = colors[p];
                // Each player enters the track at block 13p, and both that block and the one 8
                // further on are secured.
                player.firstBlock = track[13 * p];
                track[13 * p].secured = true;
                track[13 * p + 8].secured = true;

                //The lane branches from the block two before the start block and ends in the castle
                LudoBoardBlock previous = track[(13 * p + 50) % 52];
                for (int i = 1; i <= 6; i++)
                {
                    LudoBoardBlock block = Add<LudoBoardBlock>(Colours[p] + (i < 6 ? " lane " + i : " castle"), board.transform);
                    block.transform.position = Cell(p, i, 7);
                    block.homeId = p + 1;
                    // Only the castle, the sixth block, is final.
                    block.finalBlock = i == 6;
                    previous.nextBlocks.Add(block);
                    previous = block;
                }

                player.chipHolders = new Transform[4];
                for (int c = 0; c < 4; c++)
                {
                    player.chipHolders[c] = Node(Colours[p] + " home " + (c + 1), player.transform);
                    // The four holders fill the 2 by 2 square from (2,2) to (3,3) of the player's
                    // quarter.
                    player.chipHolders[c].position = Cell(p, 2 + c % 2, 2 + c / 2);
                    // Chips sit under the shared sorted node, not under their player, so all
                    // sixteen are depth-ordered together.
                    LudoChip chip = Add<LudoChip>(Colours[p] + " chip " + (c + 1), board.sortedChips.transform);
                    chip.player = player;
                    chip.tapElements = Node("tap marker", chip.transform).gameObject;
                    player.chips.Add(chip);
                }

                player.dice = Add<Dice>("dice", player.transform);
                player.dice.button = Add<Button>("button", player.dice.transform);
                // Hidden from the start, so a dice tap is refused until the game shows the button.
                player.dice.button.gameObject.SetActive(false);
                player.dice.numberImage = Add<Image>("number", player.dice.transform);
                player.dice.numberSprites = faces;
                player.profilePic = Add<Image>("profile", player.transform);
                player.profilePic.transform.position = Cell(p, 1, 1);

                // Scales to 1 over 0.3 s; hidden until it is the player's turn.
                AnimateScale pop = Add<AnimateScale>("turn marker", player.transform);
                pop.startPoint = new AnimateTransform.KeyPoint();
                pop.endPoint = new AnimateTransform.KeyPoint() { m_value = new Vector3(1, 1, 1) };
                pop.duration = 0.3f;
                player.OnTurnElements = pop.gameObject;
                player.OnTurnElements.SetActive(false);
                // Left active, so every player starts joinable and Print shows it as not joined.
                player.BeforeJoinElements = Node("join buttons", player.transform).gameObject;
                board.players.Add(player);
            }

            AudioPlayer audio = Add<AudioPlayer>("Audio", root.transform);
            audio.streamsList = new AudioPlayer.Stream[2];
            for (int i = 0; i < 2; i++)
            {
                // The key is the enum value with index i; only the second stream allows
                // overlapping sounds.
                audio.streamsList[i] = new AudioPlayer.Stream() { key = (AudioPlayer.Streams)i, soundOverlap = i == 1 };
                audio.streamsList[i].source = Add<AudioSource>(audio.streamsList[i].key.ToString(), audio.transform);
            }
            audio.audiosList = new AudioPlayer.Audio[Sounds.Length];
            for (int i = 0; i < Sounds.Length; i++)
            {
                audio.audiosList[i] = new AudioPlayer.Audio() { key = Sounds[i], clip = new AudioClip() { name = Sounds[i] } };
            }

            ObjPool pool = Add<ObjPool>("Pool", root.transform);
            // The pool registers under this name in its OnEnable, which runs when the root goes
            // live.
            pool.poolName = "common";
            // Four ranks, each dropping from one unit above into place over 0.5 s; Print reads
            // which one is active.
            Transform crown = Node("Crown", pool.transform);
            for (int r = 1; r <= 4; r++)
            {
                AnimatePosition drop = Add<AnimatePosition>("rank " + r, crown);
                drop.startPoint = new AnimateTransform.KeyPoint() { m_value = new Vector3(0, 1) };
                drop.endPoint = new AnimateTransform.KeyPoint();
                drop.duration = 0.5f;
            }
            // Spawn finds these by name: "ChipKillParticle" and "Crown".
            pool.prefabs = new GameObject[] { Add<ParticleSystem>("ChipKillParticle", pool.transform).gameObject, crown.gameObject };
            // Switched off so the templates themselves don't run. Instantiate gives clones the
            // prefab's active state, so they start off until Spawn activates them.
            pool.prefabs[0].SetActive(false);
            pool.prefabs[1].SetActive(false);

            // Sends OnEnable to every enabled behaviour in an active branch and queues its Start
            // for the next frame.
            root.SetActive(true);
        }

        /// <summary>
        /// A cell of the 15 by 15 board, turned a quarter for each player
        /// </summary>
        public static Vector3 Cell(int quarter, int x, int y)
        {
            // Each quarter turn maps (x,y) to (14 - y, x) on the 15 by 15 grid: (1,6) becomes
            // (8,1).
            for (int i = 0; i < quarter; i++)
            {
                int turned = x;
                x = 14 - y;
                y = turned;
            }

            // y is negated, so rows run downward in world space, which DepthSortedChildren uses to
            // order chips.
            return new Vector3(x, -y);
        }

        static Transform Node(string name, Transform parent)
        {
            Transform node = new GameObject(name).transform;
            // worldPositionStays false keeps the new node at local zero under its parent.
            node.SetParent(parent, false);
            return node;
        }

        static T Add<T>(string name, Transform parent) where T : Component, new()
        {
            return Node(name, parent).gameObject.AddComponent<T>();
        }
    }
