using System;
using System.Collections.Generic;

public static class TimeSpan_ToReadableString
{
	/// <summary>
	/// Counts from the largest non-zero unit down, e.g. "1d 3h 5m" or "3h 0m 59s" with seconds;
	/// the long form spells the units out. A negative span reads as zero.
	/// </summary>
	public static string ToReadableString(this TimeSpan pSpan, bool pShowSeconds, bool pShortForm)
	{
		if (pSpan < TimeSpan.Zero)
		{
			pSpan = TimeSpan.Zero;
		}
		int[] lValues = { (int)pSpan.TotalDays, pSpan.Hours, pSpan.Minutes, pSpan.Seconds };
		string[] lUnits = pShortForm ? new[] { "d", "h", "m", "s" } : new[] { " days", " hours", " minutes", " seconds" };
		int lLast = pShowSeconds ? 3 : 2;
		List<string> lParts = new List<string>();
		for (int i = 0; i <= lLast; i++)
		{
			if (lParts.Count > 0 || lValues[i] > 0 || i == lLast)
			{
				lParts.Add(lValues[i] + lUnits[i]);
			}
		}
		return string.Join(" ", lParts.ToArray());
	}
}
