/*
 * Each frame after movement, sets this particle emitter's pose and start speed by game state: in
 * Endless it follows the trolley's position with speed from the current velocity; in MainMenu it
 * copies the trolley's pose with speed equal to the offset; Intro resets rotation only.
 */
using UnityEngine;

public class TrailVelocity : MonoBehaviour
{
	public bool m_Parient;

	public bool m_UpdateVelocity;

	public float m_Offset;

	private ParticleSystem m_ParticleSystem;

	private Transform m_Transform;

	private TrolleyGame m_TrollyHandler;

	private void Awake()
	{
		m_Transform = GetComponent<Transform>();
		m_Transform.rotation = Quaternion.identity;
		m_ParticleSystem = GetComponent<ParticleSystem>();
		m_TrollyHandler = SingletonMonoBehaviour<TrolleyManager>.Instance.TrolleyHandler;
	}

	private void LateUpdate()
	{
		// States other than these three leave transform and particles untouched.
		switch (SingletonMonoBehaviour<GameController>.Instance.state)
		{
		case GameController.State.Endless:
			if (m_Parient)
			{
				m_Transform.position = m_TrollyHandler.transform.position;
			}
			if (m_UpdateVelocity)
			{
				// For example, velocity 8 with offset 2 gives start speed 10.
				m_ParticleSystem.startSpeed = SingletonMonoBehaviour<MiderelController>.Instance.CurrentVelocity + m_Offset;
			}
			break;
		case GameController.State.Intro:
			m_Transform.rotation = Quaternion.identity;
			break;
		case GameController.State.MainMenu:
			if (m_Parient && m_TrollyHandler != null)
			{
				m_Transform.rotation = m_TrollyHandler.transform.rotation;
				m_Transform.position = m_TrollyHandler.transform.position;
			}
			if (m_UpdateVelocity)
			{
				m_ParticleSystem.startSpeed = m_Offset;
			}
			break;
		}
	}
}
