using UnityEngine;

/// <summary>
/// Starts a position tween from a transform elsewhere in the scene, e.g. a finger sliding from an
/// item.
/// </summary>
public class TweenPositionTransformAnchor : MonoBehaviour
{
	[SerializeField]
	private TweenPosition m_Tween;

	public void SetTarget(Transform pTarget)
	{
		Transform lSpace = m_Tween.transform.parent;
		m_Tween.from = lSpace != null ? lSpace.InverseTransformPoint(pTarget.position) : pTarget.position;
	}
}
