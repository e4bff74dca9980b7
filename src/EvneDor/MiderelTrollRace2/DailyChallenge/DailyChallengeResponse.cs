/*
 * Response with the daily word, its day of the year and the seconds left; its fields are written
 * after the base members and read before the base Deserialise.
 */
using System.Collections.Generic;
namespace EvneDor.MiderelTrollRace2.DailyChallenge
{
	public class DailyChallengeResponse:SelnoRelResponse
	{
		public string DailyWord;
		public int DayOfYear;
		/// <summary>
		/// Seconds until this word expires.
		/// </summary>
		public long SecondsRemaining;
		public DailyChallengeResponse():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.MiderelTrollRace2.DailyChallenge.DailyChallengeResponse";
			json["DailyWord"]=DailyWord;
			json["DayOfYear"]=DayOfYear;
			json["SecondsRemaining"]=SecondsRemaining;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			DailyWord=SafeDeserialisation.GetValueOrDefault<string>(json,"DailyWord");
			// MiniJSON gives integers as long, so the day is read as a long and then narrowed to
			// int.
			DayOfYear=(int)SafeDeserialisation.GetValueOrDefault<long>(json,"DayOfYear");
			SecondsRemaining=SafeDeserialisation.GetValueOrDefault<long>(json,"SecondsRemaining");
			base.Deserialise(json);
		}
	}
}
