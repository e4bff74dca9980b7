// Stand-in for NGUI's UISlider: keeps a 0..1 value and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float lValue = Mathf.Clamp01(value);
			if (mValue != lValue)
			{
				mValue = lValue;
				EventDelegate.Execute(onChange);
			}
		}
	}
}
