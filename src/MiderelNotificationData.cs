/*
 * Holds a notification's message and priority, with its time stored as local calendar days from
 * today plus hour and minute.
 */
using UnityEngine;
using System;

public class MiderelNotificationData {

	public int priority;
	public string message;
	public int dayOffset;
	public int localHour; //24 hour format
	public int localMinute;

	public MiderelNotificationData() {

	}

	public MiderelNotificationData(int lPriority, DateTime lTime, string lMessage) {
		// An unspecified kind is rejected because ToLocalTime would otherwise treat it as UTC.
		if (lTime.Kind == DateTimeKind.Unspecified) {
			throw new System.Exception ("Expected date time kind to be specified, local or UTC");
		} 

		// The day offset counts calendar days from today's local date.
		dayOffset = (lTime.ToLocalTime ().Date - DateTime.Today).Days;
		localHour = lTime.ToLocalTime ().Hour;
		localMinute = lTime.ToLocalTime ().Minute;

		priority = lPriority;
		message = lMessage;
	}

	public int GetTotalMinutesOffset() {
		// E.g. tomorrow at 9:30 gives 1440 + 540 + 30 = 2010.
		return dayOffset * 24*60 + localHour*60 + localMinute;
	}
}
