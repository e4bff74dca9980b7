/*
 * Keeps notifications sorted by total minute offset, with at most one per day-hour-minute slot;
 * TryAdd checks the slot first, then inserts in order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MiderelNotificationCollection {

	private List<MiderelNotificationData> m_Data = new List<MiderelNotificationData>();

	public MiderelNotificationData this[int lIndex] {
		get {
			return m_Data [lIndex];

		}
	}

	public int Count {
		get {
			return m_Data.Count;
		}
	}

	public MiderelNotificationData[] GetArray(){
		return m_Data.ToArray ();
	}

	public bool TryAdd(MiderelNotificationData lData) {
		for (int i = 0; i < m_Data.Count; i++) {
			if (m_Data[i].dayOffset == lData.dayOffset &&
				m_Data[i].localHour == lData.localHour && 
				m_Data[i].localMinute == lData.localMinute) {

				// Only a strictly higher priority replaces the occupant, and replacing in place
				// keeps the sort because the slot is unchanged.
				if (m_Data[i].priority < lData.priority) {
					m_Data [i] = lData;
					return true;
				}
				MoonBug.LogWarning(string.Format("[NotificationMgr] Notification ignored because a notification with higher priority wants to show at the same time.\n High priority:'{0}'\n Ignored:'{1}'",
					m_Data [i].message, lData.message), Application.isEditor);
				return false;
			} 
		}
		//just found a free space
		int insertIndex = m_Data.Count;
		// Insert before the first later entry; e.g. offsets 60 and 600 plus a new 300 give index
		// 1, while an empty list just appends.
		for (int i = 0; i < m_Data.Count; i++) {
			if (m_Data [i].GetTotalMinutesOffset () > lData.GetTotalMinutesOffset ()) {
				insertIndex = i;
				break;
			}
		}

		if (insertIndex == m_Data.Count) {
			m_Data.Add (lData);
		} else {
			m_Data.Insert (insertIndex, lData);
		}

		return true;
	}

}
