/*
 * Holds inactive window transforms on a stack: Awake pushes every child of m_Transform, hiding
 * each, and PopWindow hands back the last one pushed.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class FFWindowManager : SingletonMonoBehaviour<FFWindowManager>
{
	public AnimationCurve m_WindowMovemnt_In;
	public AnimationCurve m_WindowMovemnt_Out;

	public AudioPoolClip m_WindowAudioIn;
	public AudioPoolClip m_WindowAudioOut;
	
	
	private Stack<Transform> m_WindowsTransformStack;
	
	public override void Awake()
	{
		base.Awake();

		// Must exist before the loop, since PushWindow writes into it.
		m_WindowsTransformStack = new Stack<Transform>();
		for (int i = 0; i < m_Transform.childCount; i++)
		{
			PushWindow(m_Transform.GetChild(i));
		}
	}

	public Transform PopWindow(Transform lParent)
	{
		// Throws when the stack is empty.
		return m_WindowsTransformStack.Pop();
	}
	
	public void PushWindow(Transform lWindow)
	{
		if (lWindow != null)
		{
			m_WindowsTransformStack.Push(lWindow);
			
			// Default to closed
			lWindow.gameObject.SetActive(false);
		}
	}
}
