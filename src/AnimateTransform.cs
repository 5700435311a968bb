/*
 * Drives a curve-shaped interpolation between two key points over a fixed duration, while
 * subclasses read and write the actual property through GetValue and SetValue. OnEnable fills in
 * the targets and may call Begin, which restarts the single tracked coroutine. That coroutine
 * samples both end values once, writes one eased value per frame, snaps to the curve's end and,
 * when looping, starts itself again.
 */
using UnityEngine;
using System.Collections;

    public class AnimateTransform : MonoBehaviour
    {
        [System.Serializable]
        public class KeyPoint
        {
            public Vector3 m_value;

            public Transform m_valRef;
        }

        public enum Space
        {
            Local,
            Global
        }

        public Transform[] targets;

        public KeyPoint startPoint;
        public KeyPoint endPoint;
        public float duration = 1;
        public AnimationCurve curve
             = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        public bool beginOnEnable = true;
        public Space space;

        public bool loop;

        Coroutine cr;

        void OnEnable()
        {
            // With no targets assigned, the component animates its own transform.
            if (targets == null || targets.Length == 0)
            {
                targets = new Transform[] { this.transform };
            }

            if (beginOnEnable)
                Begin();
        }

        public void Begin()
        {
            if (cr != null)
            {
                StopCoroutine(cr);
            }

            // A zero or negative duration starts nothing, which also keeps ts / duration from
            // dividing by zero.
            if (duration > 0)
                cr = StartCoroutine(Animation_c());
        }

        public void Stop()
        {
            if (cr != null)
            {
                StopCoroutine(cr);
            }
        }

        IEnumerator Animation_c()
        {
            float ts = 0;
            // Both end values are captured once, so moving a reference transform mid-animation has
            // no effect until the next Begin.
            Vector3 startVal = GetValue(startPoint);
            Vector3 endVal = GetValue(endPoint);
            while (ts < duration)
            {
                SetValue(LerpValue(startVal, endVal, curve.Evaluate(ts / duration)));
                ts += Time.deltaTime;
                yield return null;
            }

            // The loop exits once ts has passed duration and may never have sampled the exact end,
            // so the final write evaluates the curve at 1.
            SetValue(LerpValue(startVal, endVal, curve.Evaluate(1)));
            cr = null;

            if (loop)
            {
                Begin();
            }
        }

        public virtual Vector3 GetValue(KeyPoint keyPoint)
        { return Vector3.zero; }

        public virtual Vector3 LerpValue(Vector3 startVal, Vector3 endVal, float fraction)
        {
            return Vector3.Lerp(startVal, endVal, fraction);
        }

        public virtual void SetValue(Vector3 val)
        { }
    }
