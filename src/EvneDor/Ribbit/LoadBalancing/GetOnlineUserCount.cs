/*
 * A request with no fields of its own; deserialising it reads only base members.
 */
using System.Collections.Generic;
namespace EvneDor.Ribbit.LoadBalancing
{
	public class GetOnlineUserCount:SelnoRelRequest
	{
		public GetOnlineUserCount():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			// Written after the base call, so this tag replaces any value set there.
			json["$classname"]="EvneDor.Ribbit.LoadBalancing.GetOnlineUserCount";
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			
			base.Deserialise(json);
		}
	}
}
