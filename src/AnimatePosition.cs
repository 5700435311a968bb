/*
 * Tweens position. A key point gives either its stored vector or the position of its reference
 * transform. Every target then receives the interpolated vector, in local or world coordinates
 * depending on the inherited space setting.
 */
using UnityEngine;

    public class AnimatePosition : AnimateTransform
    {

        public override Vector3 GetValue(KeyPoint keyPoint)
        {
            if (keyPoint.m_valRef == null)
                return keyPoint.m_value;

            switch (space)
            {
                case Space.Local:
                // Local is also the fallback for any other enum value, so an unset space reads
                // localPosition and writes localPosition.
                default: return keyPoint.m_valRef.localPosition;
                case Space.Global: return keyPoint.m_valRef.position;
            }
        }

        public override void SetValue(Vector3 val)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                switch (space)
                {
                    case Space.Local:
                    default:
                        targets[i].localPosition = val;
                        break;

                    case Space.Global:
                        targets[i].position = val;
                        break;
                }
            }
        }

    }
