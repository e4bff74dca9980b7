/*
 * Request carrying the player's language code and time-zone offset; it writes them after the base
 * members and reads them back before handing the dictionary to the base.
 */
using System.Collections.Generic;
namespace EvneDor.Localisation.Core
{
	public class RegisterUserLocale:SelnoRelRequest
	{
		public string LanguageCode;
		/// <summary>
		/// Local time minus UTC, in milliseconds.
		/// </summary>
		public long TimeZoneOffset;
		public RegisterUserLocale():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.Localisation.Core.RegisterUserLocale";
			json["LanguageCode"]=LanguageCode;
			// Kept as a long count of milliseconds, e.g. UTC+2 gives 7200000.
			json["TimeZoneOffset"]=TimeZoneOffset;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			LanguageCode=SafeDeserialisation.GetValueOrDefault<string>(json,"LanguageCode");
			TimeZoneOffset=SafeDeserialisation.GetValueOrDefault<long>(json,"TimeZoneOffset");
			base.Deserialise(json);
		}
	}
}
