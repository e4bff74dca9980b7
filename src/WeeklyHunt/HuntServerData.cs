using EvneDor;

namespace WeeklyHunt
{
	/// <summary>
	/// One entry of "Hunts" in the WeeklyHunt config, e.g.
	/// {"Name":"Hunt1","StartDateUTC":1704067200000,"WeekDurationHours":168,"Weeks":["Coins2500","Gems10"]}.
	/// StartDateUTC is in milliseconds since 1970 (UTC); Weeks holds one reward identifier per week.
	/// </summary>
	public class HuntServerData
	{
		public string Name;
		public long StartDateUTC;
		public int WeekDurationHours;
		public string[] Weeks;

		public static HuntServerData CreateFromJson(object pJson)
		{
			return (HuntServerData)EvneDorTools.ConvertObject(pJson, typeof(HuntServerData));
		}
	}
}
