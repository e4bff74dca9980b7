using System.Collections.Generic;
namespace EvneDor.StaticDataAPI.Core
{
	/// <summary>
	/// The server's answer when its copy is no newer than the client's: the timestamp alone.
	/// </summary>
	public class GetStaticDataTimeStampResponse:SelnoRelResponse
	{
		public string DocumentName;
		public long TimeStamp;
		public GetStaticDataTimeStampResponse():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.StaticDataAPI.Core.GetStaticDataTimeStampResponse";
			json["DocumentName"]=DocumentName;
			json["TimeStamp"]=TimeStamp;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			DocumentName=SafeDeserialisation.GetValueOrDefault<string>(json,"DocumentName");
			TimeStamp=SafeDeserialisation.GetValueOrDefault<long>(json,"TimeStamp");
			base.Deserialise(json);
		}
	}
}
