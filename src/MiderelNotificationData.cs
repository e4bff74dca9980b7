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
		if (lTime.Kind == DateTimeKind.Unspecified) {
			throw new System.Exception ("Expected date time kind to be specified, local or UTC");
		} 

		// A time that is not a whole minute away is rounded up, e.g. 1d 2h 3m 20s becomes 1d 2h
		// 4m, so TotalDays truncates to the intended day.
		TimeSpan testTime = lTime.ToLocalTime () - DateTime.Now;
		if (testTime.Seconds > 0) {
			//Need to add some time to make sure it gets set to full day
			//This is a hack
			testTime = testTime.Add (new TimeSpan (0, 0, 60-testTime.Seconds));
		}

		dayOffset = (int)testTime.TotalDays;
		localHour = lTime.ToLocalTime ().Hour;
		localMinute = lTime.ToLocalTime ().Minute;

		priority = lPriority;
		message = lMessage;
	}

	public int GetTotalMinutesOffset() {
		// Minutes since local midnight today, e.g. day 1 at 08:30 gives 1440 + 510 = 1950.
		return dayOffset * 24*60 + localHour*60 + localMinute;
	}
}
