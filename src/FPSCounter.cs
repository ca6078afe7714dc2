/*
 * Averages the last 50 frame times by shifting each new time into slot 0 and re-summing the older
 * ones.
 */
using UnityEngine;

public class FPSCounter {
    private const int FRAME_TO_COUNT = 50;

    float[]  m_FrameTimes;
    float    m_SumTime;

    public FPSCounter() {
        m_FrameTimes = new float[FRAME_TO_COUNT];
    }

    /// <summary>
    /// For example, 50 frames of 0.02 s sum to 1.0, giving 50 fps.
    /// </summary>
    public int fps { get { return Mathf.RoundToInt( FRAME_TO_COUNT / m_SumTime ); } }

    public void Update( float time ) {
        m_SumTime = 0;
        for ( int i = FRAME_TO_COUNT - 1; i > 0; --i ) {
            m_FrameTimes[i] = m_FrameTimes[i - 1];
            m_SumTime += m_FrameTimes[i];
        }

        m_SumTime          += time;
        m_FrameTimes[0] =  time;
    }
}
