using System;
using System.Collections.Generic;

/// <summary>
/// The Curved World bend of the track in two planes. Queued bends are reached one after another,
/// each spread over the draw distance as the runner covers it.
/// </summary>
[Serializable]
public class TrackCurveAnimator
{
	public enum BendPlane
	{
		xz,
		yz,
	}

	public class BendState
	{
		public float bend;
		public float from;
		public float progress = 1.0f;
		public Queue<float> pending = new Queue<float>();
	}

	[NonSerialized]
	private BendState[] m_States;

	public BendState GetBendState(BendPlane pPlane)
	{
		if (m_States == null)
		{
			m_States = new BendState[] { new BendState(), new BendState() };
		}
		return m_States[(int)pPlane];
	}

	public void EnqueueBend(BendPlane pPlane, float pBend)
	{
		GetBendState(pPlane).pending.Enqueue(pBend);
	}

	/// <summary>
	/// A draw distance of 0 or less reaches each queued bend at once.
	/// </summary>
	public void AddDistance(float pDistance, float pMaxDrawDistance)
	{
		for (int i = 0; i < 2; ++i)
		{
			BendState lState = GetBendState((BendPlane)i);
			float lStep = pMaxDrawDistance > 0.0f ? pDistance / pMaxDrawDistance : 1.0f;
			while (lStep > 0.0f && (lState.progress < 1.0f || lState.pending.Count > 0))
			{
				if (lState.progress >= 1.0f)
				{
					lState.from = lState.bend;
					lState.progress = 0.0f;
				}
				float lTarget = lState.pending.Peek();
				float lUsed = Math.Min(lStep, 1.0f - lState.progress);
				lState.progress += lUsed;
				lStep -= lUsed;
				lState.bend = lState.from + (lTarget - lState.from) * lState.progress;
				if (lState.progress >= 1.0f)
				{
					lState.pending.Dequeue();
				}
			}
		}
	}
}
