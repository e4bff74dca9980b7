using System.Collections.Generic;
namespace EvneDor.Store.Core
{
	/// <summary>
	/// Asks the backend for the current store fronts; answered by GetStoreFrontsResponse.
	/// </summary>
	public class GetStoreFronts:SelnoRelRequest
	{
		public GetStoreFronts():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.Store.Core.GetStoreFronts";
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			base.Deserialise(json);
		}
	}
}
