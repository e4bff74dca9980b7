/*
 * Request submitting a score under a leaderboard key; it is serialised after the base members and
 * restored before the base Deserialise runs.
 */
using System.Collections.Generic;
namespace EvneDor.MiderelTrollRace2.LeaderboardOverride
{
	public class SubmitScore:SelnoRelRequest
	{
		/// <summary>
		/// A LeaderboardType name.
		/// </summary>
		public string LeaderboardKey;
		public int Score;
		public SubmitScore():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.MiderelTrollRace2.LeaderboardOverride.SubmitScore";
			json["LeaderboardKey"]=LeaderboardKey;
			json["Score"]=Score;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			LeaderboardKey=SafeDeserialisation.GetValueOrDefault<string>(json,"LeaderboardKey");
			// Read as a long, which is how MiniJSON gives integers, then narrowed to int.
			Score=(int)SafeDeserialisation.GetValueOrDefault<long>(json,"Score");
			base.Deserialise(json);
		}
	}
}
