using System;
using UnityEngine;

/// <summary>
/// A placed track piece: where it is, how long it is, its layers and the node placed after it.
/// </summary>
public class TrackNode : MonoBehaviour
{
	public object userData;
	public ResourceMan.Context themeContext;
	public MonoBehaviour trackInstance;
	public TrackNodeLayerMgr layers = new TrackNodeLayerMgr();

	public TrackNodePool pool { get; private set; }
	public TrackNode next { get; set; }
	public TrackNode previous { get; set; }

	private float m_Length;

	public bool isDynamicTrack
	{
		get { return trackInstance is DynamicTrack; }
	}

	public Vector3 endPosition
	{
		get { return transform.position + transform.forward * m_Length; }
	}

	public void Initialise(TrackNodePool pPool, DynamicTrack pTrack, Type pLayerType)
	{
		pool = pPool;
		trackInstance = pTrack;
		m_Length = pPool.length;
		for (int i = 0; i < ThemedLayerMatrices.kMatrixLayerNum; ++i)
		{
			GameObject lLayerObject = new GameObject(((ThemedLayerMatrices.MatrixLayer)i).ToString());
			lLayerObject.transform.parent = transform;
			lLayerObject.transform.localPosition = Vector3.zero;
			lLayerObject.AddComponent<JumpPathTrackView>();
			layers.SetLayer((ThemedLayerMatrices.MatrixLayer)i, (TrackLayer)lLayerObject.AddComponent(pLayerType));
		}
	}

	public float GetApproxLength()
	{
		return m_Length;
	}

	/// <summary>
	/// How far along the piece a point is, from 0 at its input to its length at its output.
	/// </summary>
	public float GetApproximateTravelInTrack(Vector3 pPosition)
	{
		return Mathf.Clamp(transform.InverseTransformPoint(pPosition).z, 0.0f, m_Length);
	}

	/// <summary>
	/// The pieces are straight, so travel and length along the piece are the same.
	/// </summary>
	public float GetApproximateLengthFromTravelInTrack(float pTravel)
	{
		return pTravel;
	}

	public TrackNode GetAnyChildNode()
	{
		return next;
	}
}
