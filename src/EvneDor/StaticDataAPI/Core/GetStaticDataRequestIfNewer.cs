/*
 * A request naming a document, a variation and a timestamp; serialisation writes each field under
 * its own key after the base members and $classname tag, and deserialisation reads them before the
 * base members.
 */
using System.Collections.Generic;
namespace EvneDor.StaticDataAPI.Core
{
	public class GetStaticDataRequestIfNewer:SelnoRelRequest
	{
		public string DocumentName;
		public string VariationName;
		/// <summary>
		/// Kept as long on both write and read.
		/// </summary>
		public long TimeStamp;
		public GetStaticDataRequestIfNewer():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.StaticDataAPI.Core.GetStaticDataRequestIfNewer";
			json["DocumentName"]=DocumentName;
			json["VariationName"]=VariationName;
			json["TimeStamp"]=TimeStamp;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			DocumentName=SafeDeserialisation.GetValueOrDefault<string>(json,"DocumentName");
			VariationName=SafeDeserialisation.GetValueOrDefault<string>(json,"VariationName");
			TimeStamp=SafeDeserialisation.GetValueOrDefault<long>(json,"TimeStamp");
			base.Deserialise(json);
		}
	}
}
