/*
 * Every frame, this object's world position and rotation are copied onto the MiderelController
 * singleton's transform, so that transform follows this object.
 */
using UnityEngine;

public class CutsceneCharacter : MonoBehaviour
{
	private void Awake()
	{
		// Cached once so each Update can skip a component lookup.
		this.m_Transform = base.GetComponent<Transform>();
	}

	private void Update()
	{
		SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelTransform.position = this.m_Transform.position;
		SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelTransform.rotation = this.m_Transform.rotation;
	}

	private Transform m_Transform;
}
