/*
 * Animates a die and reports a random roll. Roll starts a coroutine that flashes 5 to 9 random
 * faces at 0.1 second steps, with a sound on each. It then picks a value from 1 to 6, shows its
 * sprite and passes the value to the callback. Taps on the button are relayed through onTapped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


    public class Dice : MonoBehaviour
    {
        public Text numText;
        public Button button;
        public Image numberImage;
        public Sprite[] numberSprites;

        public event Action onTapped;

        public int forcedNumber;

        public void SetTappable(bool set)
        {
            button.gameObject.SetActive(set);
        }

        public void OnTapped()
        {
            if (onTapped != null)
                onTapped();
        }

        public void Roll(Action<int> callBack)
        {
            StartCoroutine(Roll_c(callBack));
        }

        IEnumerator Roll_c(Action<int> callBack)
        {
            int max = UnityEngine.Random.Range(5, 10);
            for (int i = 0; i < max; i++)
            {
                AudioPlayer.Play(AudioPlayer.Streams.Sfx, "Dice");
                numberImage.sprite = numberSprites[UnityEngine.Random.Range(0, 6)];
                yield return new WaitForSeconds(0.1f);
            }

            // Integer Random.Range excludes the upper bound, giving 1 to 6. numberSprites must
            // hold six faces ordered from one to six.
            int r = UnityEngine.Random.Range(1, 7);
            numberImage.sprite = numberSprites[r - 1];

            callBack(r);
        }
    }
