/*
 * DoBobCycle, run as a coroutine, ramps a bob offset from zero to BobAmount and back to zero, with
 * each half lasting BobDuration. Offset returns the current value at any time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    [Serializable]
    public class LerpControlledBob
    {
        public float BobDuration;
        public float BobAmount;

        private float m_Offset = 0f;


        // provides the offset that can be used
        public float Offset()
        {
            return m_Offset;
        }


        public IEnumerator DoBobCycle()
        {
            // make the camera move down slightly
            float t = 0f;
            while (t < BobDuration)
                {
                // With BobDuration 0.2 and BobAmount 0.1, a t of 0.1 gives an offset of 0.05.
                m_Offset = Mathf.Lerp(0f, BobAmount, t/BobDuration);
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
                }

            // make it move back to neutral
            t = 0f;
            while (t < BobDuration)
                {
                m_Offset = Mathf.Lerp(BobAmount, 0f, t/BobDuration);
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
                }
            // The last loop step stops short of full interpolation, so this sets the offset to
            // exactly zero.
            m_Offset = 0f;
        }


    }
}
