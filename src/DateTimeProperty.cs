using System;
using UnityEngine;

/// <summary>
/// Unity's DateTime structure cannot be saved from the inspector, so
/// we create a Property that allows us to store day, month, and year.
/// </summary>
[System.Serializable]
public class DateTimeProperty : PropertyAttribute
{
    public int Year;
    public int Month;
    public int Day;

    public DateTimeProperty( DateTime d )
    {
        Year = d.Year;
        Month = d.Month;
        Day = d.Day;
    }

    public DateTime Time
    {
        get
        {
            // Year, Month and Day must form a valid date or the DateTime constructor throws; the
            // result is midnight UTC.
            return new System.DateTime( Year, Month, Day, 0, 0, 0, DateTimeKind.Utc );
        }
    }

    public int GetEpoch()
    {
        // Seconds from the Unix epoch to that midnight; one day after the epoch gives 86400.
        return ( int )( this.Time - new DateTime( 1970, 1, 1 ) ).TotalSeconds;
    }
}
