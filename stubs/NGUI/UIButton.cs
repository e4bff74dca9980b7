// Stand-in for NGUI's UIButton: runs its onClick delegates when it gets the OnClick message while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled, and its collider (when it has one) is enabled too.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider lCollider = GetComponent<Collider>();
			if (lCollider != null)
			{
				return lCollider.enabled;
			}
			BoxCollider2D lCollider2D = GetComponent<BoxCollider2D>();
			return lCollider2D == null || lCollider2D.enabled;
		}
		set
		{
			if (isEnabled == value)
			{
				return;
			}
			Collider lCollider = GetComponent<Collider>();
			BoxCollider2D lCollider2D = GetComponent<BoxCollider2D>();
			if (lCollider != null)
			{
				lCollider.enabled = value;
			}
			else if (lCollider2D != null)
			{
				lCollider2D.enabled = value;
			}
			else
			{
				enabled = value;
			}
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}
