/*
 * Response carrying a named static-data document with its variation, timestamp and content; the
 * fields are written after the base members and read back before the base Deserialise.
 */
using System.Collections.Generic;
namespace EvneDor.StaticDataAPI.Core
{
	public class GetStaticDataResponse:SelnoRelResponse
	{
		public string DocumentName;
		public string VariationName;
		public long TimeStamp;
		public Dictionary<string,object> StaticData;
		public GetStaticDataResponse():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.StaticDataAPI.Core.GetStaticDataResponse";
			json["DocumentName"]=DocumentName;
			json["VariationName"]=VariationName;
			json["TimeStamp"]=TimeStamp;
			// The content dictionary is stored as it is, not converted through EvneDorTools the
			// way store fronts are.
			json["StaticData"]=StaticData;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			DocumentName=SafeDeserialisation.GetValueOrDefault<string>(json,"DocumentName");
			VariationName=SafeDeserialisation.GetValueOrDefault<string>(json,"VariationName");
			TimeStamp=SafeDeserialisation.GetValueOrDefault<long>(json,"TimeStamp");
			// Content and timestamp come straight from the JSON, with no check that they belong
			// together.
			StaticData=SafeDeserialisation.GetValueOrDefault<Dictionary<string,object>>(json,"StaticData");
			base.Deserialise(json);
		}
	}
}
