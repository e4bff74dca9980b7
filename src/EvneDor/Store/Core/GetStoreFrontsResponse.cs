using System.Collections.Generic;
namespace EvneDor.Store.Core
{
	/// <summary>
	/// The store fronts, as the backend sends them and as the cache keeps them.
	/// </summary>
	public class GetStoreFrontsResponse:SelnoRelResponse
	{
		public StoreFront[] StoreFronts;
		public GetStoreFrontsResponse():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.Store.Core.GetStoreFrontsResponse";
			json["StoreFronts"]=EvneDorTools.ToJsonObject(StoreFronts);
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			object lStoreFronts;
			json.TryGetValue("StoreFronts", out lStoreFronts);
			StoreFronts=(StoreFront[])EvneDorTools.ConvertObject(lStoreFronts, typeof(StoreFront[]));
			base.Deserialise(json);
		}
	}
}
