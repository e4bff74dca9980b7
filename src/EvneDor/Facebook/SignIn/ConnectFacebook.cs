using System.Collections.Generic;
namespace EvneDor.Facebook.SignIn
{
	/// <summary>
	/// Links the signed-in player to the Facebook account of the access token.
	/// </summary>
	public class ConnectFacebook:SelnoRelRequest
	{
		public string AccessToken;
		public ConnectFacebook():base()
		{
		}
		protected override void SerialiseMembers(Dictionary<string,object> json)
		{
			
			base.SerialiseMembers(json);
			json["$classname"]="EvneDor.Facebook.SignIn.ConnectFacebook";
			json["AccessToken"]=AccessToken;
		}
		override public void Deserialise(Dictionary<string,object> json)
		{
			AccessToken=SafeDeserialisation.GetValueOrDefault<string>(json,"AccessToken");
			base.Deserialise(json);
		}
	}
}
