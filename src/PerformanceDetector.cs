using System.Collections;
using UnityEngine;

/// <summary>
/// Rates the device by the average frame time over a few frames at start-up; the level picks
/// effects and store items that suit the device.
/// </summary>
public class PerformanceDetector : SingletonMonoBehaviour<PerformanceDetector>
{
    public enum PerformanceLevel
    {
        LOW,
        MID,
        HIGH,
    }

    [SerializeField]
    private int m_SampleFrames = 10;
    [Tooltip("Frames a second at or above which a device rates HIGH")]
    [SerializeField]
    private float m_HighFPS = 50.0f;
    [Tooltip("Frames a second at or above which a device rates MID")]
    [SerializeField]
    private float m_MidFPS = 25.0f;

    public PerformanceLevel performanceLevel { get; private set; }

    public bool isComplete { get; private set; }

    public void calculatePerformanceLevel()
    {
        isComplete = false;
        StartCoroutine(MeasureFrames());
    }

    private IEnumerator MeasureFrames()
    {
        // The frame that starts the measure carries the load of whatever called it, so it is skipped.
        yield return null;

        float lTotal = 0.0f;
        for (int i = 0; i < m_SampleFrames; ++i)
        {
            yield return null;
            lTotal += Time.unscaledDeltaTime;
        }

        float lFPS = lTotal > 0.0f ? m_SampleFrames / lTotal : m_HighFPS;
        if (lFPS >= m_HighFPS)
        {
            performanceLevel = PerformanceLevel.HIGH;
        }
        else if (lFPS >= m_MidFPS)
        {
            performanceLevel = PerformanceLevel.MID;
        }
        else
        {
            performanceLevel = PerformanceLevel.LOW;
        }

        Debug.Log("[PerformanceDetector] " + lFPS + " fps: " + performanceLevel);
        isComplete = true;
    }
}
