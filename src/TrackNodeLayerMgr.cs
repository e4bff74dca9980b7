/// <summary>
/// The layers of one node, one per matrix layer.
/// </summary>
public class TrackNodeLayerMgr
{
	/// <summary>
	/// Why lane items are removed: under a boost, or where a boost lands.
	/// </summary>
	public enum DestroyType
	{
		UnderBoost,
		BoostLandingPoint,
	}

	private TrackLayer[] m_Layers = new TrackLayer[ThemedLayerMatrices.kMatrixLayerNum];

	public void SetLayer(ThemedLayerMatrices.MatrixLayer pLayer, TrackLayer pTrackLayer)
	{
		m_Layers[(int)pLayer] = pTrackLayer;
	}

	public TrackLayer GetLayer(ThemedLayerMatrices.MatrixLayer pLayer)
	{
		return m_Layers[(int)pLayer];
	}

	/// <summary>
	/// Hides the lane items between two world z values.
	/// </summary>
	public void DestroyLaneItems(float pMinZ, float pMaxZ, DestroyType pDestroyType, TrackLayer.RangeType pRangeType)
	{
		GetLayer(ThemedLayerMatrices.MatrixLayer.Laneitems).DestroyItems(pMinZ, pMaxZ, pRangeType);
	}

	public void ResetLaneItems()
	{
		for (int i = 0; i < m_Layers.Length; ++i)
		{
			m_Layers[i].ResetItems();
		}
	}

	public void ReleaseAll()
	{
		for (int i = 0; i < m_Layers.Length; ++i)
		{
			m_Layers[i].Release();
		}
	}
}
