/*
 * Connects human taps to one seat. While enabled, dice taps go to RollDice and chip taps go to
 * MakeMove for the matching pending move.
 */
using UnityEngine;
using UnityEngine.UI;

    public class LudoPlayerLocal : MonoBehaviour
    {
        public LudoPlayer ludoPlayer;

        void OnEnable()
        {
            if (ludoPlayer == null)
                ludoPlayer = GetComponent<LudoPlayer>();

            // The chip event is static and fires for every chip. OnChipTapped ignores chips with
            // no pending move, including other players' chips.
            LudoChip.onTapped += OnChipTapped;
            ludoPlayer.dice.onTapped += OnDiceTapped;
        }

        void OnDisable()
        {
            LudoChip.onTapped -= OnChipTapped;
            ludoPlayer.dice.onTapped -= OnDiceTapped;
        }

        public void HighlightMultipleMoves()
        {

        }

        public void OnDiceTapped()
        {
            ludoPlayer.RollDice();
        }

        public void OnChipTapped(LudoChip chip)
        {
            LudoPlayer.Move move = ludoPlayer.availableMoves.Find(x => x.chip == chip);
            if (move != null)
                ludoPlayer.MakeMove(move);
        }
    }
