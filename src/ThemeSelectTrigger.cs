/*
 * Raises a static event when a collider enters, choosing between the boss event and a theme index
 * from the trigger object's name.
 */
using System;
using UnityEngine;

public class ThemeSelectTrigger : TrackTriggerBase
{
	public static event Action<int> OnThemeSelected;
	
	public static event Action OnBossSelected;
	
	public void OnTriggerEnter(Collider other)
	{
		if (name.EndsWith("Boss"))
		{
			if (OnBossSelected != null)
			{
				OnBossSelected();
			}
		}
		else
		{
			// Subtracting the character '0' turns the last digit into a number, so "Theme3" gives
			// 3; a result of 9 or more falls back to 0.
			int index = ((int) name[name.Length - 1] - 0x30 );
			
			if (index < 9)
			{
				if (OnThemeSelected != null)
				{
					OnThemeSelected(index);
				}
			}
			else
			{
				if (OnThemeSelected != null)
				{
					OnThemeSelected(0);
				}
			}
		}
	}
}
