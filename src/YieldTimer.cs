using System.Diagnostics;

/// <summary>
/// Time budget for work spread over frames: a job asks ShouldYield after each step and calls
/// ResumedFromYield when it runs again. Times are in seconds of real time.
/// </summary>
public class YieldTimer
{
	// Budgets below one frame at 30 fps are for work done while the game runs.
	private const float kRealtimeBudget = 1f / 30f;

	public float maxProcessTime;

	private Stopwatch m_Stopwatch = Stopwatch.StartNew();

	private bool m_ForceYield;

	public YieldTimer(float pMaxProcessTime)
	{
		maxProcessTime = pMaxProcessTime;
	}

	public bool IsRealtime
	{
		get { return maxProcessTime < kRealtimeBudget; }
	}

	public bool ShouldYield()
	{
		return m_ForceYield || m_Stopwatch.Elapsed.TotalSeconds >= maxProcessTime;
	}

	/// <summary>
	/// Makes ShouldYield true until the job resumes.
	/// </summary>
	public void ForceYield()
	{
		m_ForceYield = true;
	}

	public void ResumedFromYield()
	{
		m_ForceYield = false;
		m_Stopwatch.Reset();
		m_Stopwatch.Start();
	}
}
