/*
 * Tweens local scale. A key point with a reference transform contributes that transform's
 * localScale, otherwise its stored vector, and every target receives the interpolated value.
 */
using UnityEngine;

    public class AnimateScale : AnimateTransform
    {

        public override Vector3 GetValue(KeyPoint keyPoint)
        {
            if (keyPoint.m_valRef == null)
                return keyPoint.m_value;

            return keyPoint.m_valRef.localScale;
        }

        public override void SetValue(Vector3 val)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].localScale = val;

            }
        }

    }
