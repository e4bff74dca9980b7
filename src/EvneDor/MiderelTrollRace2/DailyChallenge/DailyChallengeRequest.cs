/*
 * Request carrying the time-zone offset for the daily challenge; it is written after the base
 * members, so its $classname entry replaces any that the base wrote.
 */
using System.Collections.Generic;
namespace EvneDor.MiderelTrollRace2.DailyChallenge
{
	public class DailyChallengeRequest:SelnoRelRequest
	{
		/// <summary>
		/// Local time minus UTC, in milliseconds.
		/// </summary>
		public long TimeZoneOffset;
		public DailyChallengeRequest():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeRequest";
			// For example, UTC-5 gives -18000000 milliseconds.
			json["TimeZoneOffset"]=TimeZoneOffset;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			TimeZoneOffset=SafeDeserialisation.GetValueOrDefault<long>(json,"TimeZoneOffset");
			base.Deserialise(json);
		}
	}
}
