using System.Collections.Generic;

/// <summary>
/// Track pieces waiting to be placed, first in first out.
/// </summary>
public class TrackQueue
{
	private List<TrackQueueItem> m_Items = new List<TrackQueueItem>();

	public int count
	{
		get { return m_Items.Count; }
	}

	public TrackQueueItem this[int pIndex]
	{
		get { return m_Items[pIndex]; }
	}

	public void PushBack(TrackQueueItem pItem)
	{
		m_Items.Add(pItem);
	}

	/// <summary>
	/// Null when the queue is empty.
	/// </summary>
	public TrackQueueItem PopFront()
	{
		if (m_Items.Count == 0)
		{
			return null;
		}
		TrackQueueItem lItem = m_Items[0];
		m_Items.RemoveAt(0);
		return lItem;
	}

	public void Clear()
	{
		m_Items.Clear();
	}
}
