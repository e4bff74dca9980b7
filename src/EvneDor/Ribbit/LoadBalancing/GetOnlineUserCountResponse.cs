/*
 * A response carrying one user count, written to and read from a string-keyed dictionary alongside
 * the base members and a $classname tag.
 */
using System.Collections.Generic;
namespace EvneDor.Ribbit.LoadBalancing
{
	public class GetOnlineUserCountResponse:SelnoRelResponse
	{
		public int CurrentUserCount;
		public GetOnlineUserCountResponse():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.Ribbit.LoadBalancing.GetOnlineUserCountResponse";
			json["CurrentUserCount"]=CurrentUserCount;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			// Fetched as a long, then cast down to int to fit the field.
			CurrentUserCount=(int)SafeDeserialisation.GetValueOrDefault<long>(json,"CurrentUserCount");
			base.Deserialise(json);
		}
	}
}
