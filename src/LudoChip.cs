/*
 * Moves one token along a path of squares and reports the outcome to its owner. Move starts a
 * tracked coroutine that lifts the chip off its square and steps it from square to square. The
 * last square then places it, and a full final square finishes the player's game. The bonus-turn
 * result goes to LudoPlayer.OnMoveComplete. Kill and ResetChip stop these coroutines and return
 * the chip to its holder in the player's home area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class LudoChip : MonoBehaviour
    {
        public LudoPlayer player;
        public GameObject tapElements;
        public bool alive;
        public LudoBoardBlock currentBlock;

        public List<Coroutine> runningCoroutines = new List<Coroutine>();

        public void Move(List<LudoBoardBlock> blocks)
        {
            runningCoroutines.Add(StartCoroutine(Move_c(blocks)));
        }

        IEnumerator Move_c(List<LudoBoardBlock> blocks)
        {
            // A chip that is not yet alive is leaving home, so the unlock sound plays.
            if(alive == false)
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "ChipUnlocked");              
                
            alive = true;


            if (currentBlock != null)
            {
                // Leaving the old square first re-lays out the chips left behind.
                currentBlock.RemoveChip(this);
            }

            float elapsed = 0;
            float delay = 0.2f;
            Vector3 startPos = this.transform.position;
            Vector3 endPos = blocks[blocks.Count - 1].transform.position;
            for (int i = 0; i < blocks.Count; i++)
            {
                endPos = blocks[i].transform.position;
                elapsed = 0;

                // Each hop takes about 0.2 seconds. The fraction can pass 1 on the last frame, and
                // Vector3.Lerp clamps it.
                while (elapsed < delay)
                {
                    elapsed += Time.deltaTime;
                    this.transform.position = Vector3.Lerp(startPos, endPos, elapsed / delay);
                    yield return null;
                }

                startPos = endPos;
            }

            transform.position = endPos;
            currentBlock = blocks[blocks.Count - 1];

            bool bonusTurn = false;
            bool finishedGame = false;
            currentBlock.PlaceChip(this, out bonusTurn, out finishedGame);

            if (finishedGame)
            {
                player.FinishGame();
                // A finished player gets no bonus turn; FinishGame has already zeroed any banked
                // ones.
                bonusTurn = false;
            }

            player.OnMoveComplete(bonusTurn);
        }

        public void Kill()
        {
            // The position is read before ResetChip moves the chip home, so the particle appears
            // where the capture happened.
            Vector3 pos = transform.position;
            ResetChip();
            spawnedParticle = ObjPool.Spawn("common", "ChipKillParticle", pos, player.board.transform, false);
            spawnedParticle.GetComponent<ParticleSystem>().startColor = player.color;
        }

        public void SetTappable(bool set)
        {
            tapElements.SetActive(set);
        }

        public static event Action<LudoChip> onTapped;

        public void OnTapped()
        {
            if (onTapped != null)
                onTapped(this);
        }        

        Transform spawnedParticle;
        public void ResetChip()
        {
            if(spawnedParticle != null)
            {
                ObjPool.Despawn("common", spawnedParticle);
                spawnedParticle = null;
            }
            
            // Stopping these keeps an interrupted walk from going on to place the chip or call its
            // player.
            for (int i = 0; i < runningCoroutines.Count; i++)
            {
                StopCoroutine(runningCoroutines[i]);
            }

            if (currentBlock != null)
            {
                currentBlock.RemoveChip(this);
                currentBlock = null;
            }
            
            // The holder is found by the chip's index in its player's chips list, so chipHolders
            // must follow that order.
            this.transform.position = player.chipHolders[player.chips.IndexOf(this)].position;
            tapElements.SetActive(false);
            alive = false;
        }
    }
