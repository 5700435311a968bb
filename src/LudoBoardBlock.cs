/*
 * Models one square of the track, holding the chips on it and links to the squares that follow.
 * PlaceChip resolves a landing: on an unsecured square every chip of another player is sent home
 * and the mover earns a bonus turn. Reaching a final square of the mover's own home also earns
 * one, and four chips on a final square finish the mover's game. After each placement or removal,
 * FitChips spreads the chips in a centred grid computed by GridPositions.
 */
using System.Collections.Generic;
using UnityEngine;


    public class LudoBoardBlock : MonoBehaviour
    {
        /// <summary>
        /// homeId 0 marks a shared square. A nonzero value belongs to one player's lane, which the
        /// path search in LudoPlayer uses to choose its route.
        /// </summary>
        public int homeId;
        public bool secured;
        public bool finalBlock; //For castle blocks and arrival blocks

        public List<LudoBoardBlock> nextBlocks = new List<LudoBoardBlock>();

        public List<LudoChip> placedChips = new List<LudoChip>();

        public void PlaceChip(LudoChip chip, out bool bonusTurn, out bool finishedGame)
        {
            bonusTurn = false;
            finishedGame = false;

            List<LudoChip> toKill = new List<LudoChip>();

            if (!secured)
            {
                for (int i = 0; i < placedChips.Count; i++)
                {
                    // Ownership is compared by player, so the mover's own chips stay. Every
                    // opposing chip on the square is captured, whatever their number.
                    if (placedChips[i].player != chip.player)
                    {
                        toKill.Add(placedChips[i]);
                        bonusTurn = true;
                        // Setting hasClinched lets LudoPlayer's path search enter this player's
                        // home lane.
                        chip.player.hasClinched = true;
                    }
                }
            }            

            if (finalBlock && chip.player.homeId == homeId)
            {
                bonusTurn = true;
            }

            // The chip is added and laid out before the victims are killed. Each Kill removes its
            // chip from this list and runs the layout again.
            placedChips.Add(chip);
            FitChips();

            //Kill player chips
            for (int i = 0; i < toKill.Count; i++)
            {
                toKill[i].Kill();
            }

            // Four chips on any final square end the game for the mover.
            if (finalBlock && placedChips.Count == 4)
            {
                finishedGame = true;
            }

            //Play SFX
            if (toKill.Count == 1)
            {
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "ChipKilled");
            }
            else if (toKill.Count > 1)
            {
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "ChipKilled2");
            }

            if (finalBlock)
            {
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "ChipFinished");
            }
        }

        public void RemoveChip(LudoChip chip)
        {
            if (placedChips.Contains(chip))
                placedChips.Remove(chip);

            FitChips();
        }

        public void FitChips()
        {
            if (placedChips.Count == 1)
            {
                placedChips[0].transform.position = this.transform.position;
            }
            else if (placedChips.Count > 1)
            {
                float radius = 1;
                // The grid uses ceil(sqrt(count)) columns. For example, 3 chips give 2 columns and
                // 2 rows, and 5 chips give 3 columns and 2 rows.
                Vector3[] pointers = GridPositions(placedChips.Count, Mathf.CeilToInt(Mathf.Sqrt(placedChips.Count)));
                for (int i = 0; i < placedChips.Count; i++)
                {
                    placedChips[i].transform.position = this.transform.position + pointers[i] * radius;
                }
            }
        }

        public Vector3[] GridPositions(int total, int columns)
        {
            Vector3[] pos = new Vector3[total];

            //Calculate the number of Rows
            float[] cols = new float[columns];
            // Ceiling division: 5 chips in 3 columns need 1 + 1 = 2 rows.
            int rows = (total / columns) + ((total % columns == 0) ? 0 : 1);
            float[] rws = new float[rows];
            int j = 0;
            float eq = 1;

            // Offsets are centred on zero: 3 rows give -1, 0 and 1. For 2 rows, i runs -1, 0, 1,
            // zero is skipped and the rest are scaled by 0.5, giving -0.5 and 0.5.
            for (int i = -rows / 2; i <= rows / 2; i++)
            {
                if (rows % 2 == 0) //For multiples of 2
                {
                    eq = 0.5f;
                    if (i == 0) //Skip the central line
                        continue;
                }
                else
                {
                    eq = 1;
                }

                rws[j] = i * eq;
                j++;
            }
            j = 0;
            for (int i = -columns / 2; i <= columns / 2; i++)
            {

                if (columns % 2 == 0) //For multiples of 2
                {
                    eq = 0.5f;
                    if (i == 0) //Skip the central line
                        continue;
                }
                else
                {
                    eq = 1;
                }

                cols[j] = i * eq;
                j++;
            }

            float x = 0;
            float y = 0;

            // Chips fill row by row. With 3 columns and 2 rows, chip 4 takes cols[1] and rws[1],
            // which is (0, 0.5).
            for (int i = 0; i < total; i++)
            {
                x = cols[i % columns];
                y = rws[i / columns];

                pos[i] = new Vector3(x, y);
            }

            return pos;
        }

        /// <summary>
        /// Builds a string with each element's ToString, each one preceded by a newline.
        /// </summary>
        string GetDump(System.Collections.IEnumerable collection)
        {
            string dump = string.Empty;
            System.Collections.IEnumerator iter = collection.GetEnumerator();
            while (iter.MoveNext())
            {
                dump += "\n" + iter.Current.ToString();
            }

            return dump;
        }
    }
