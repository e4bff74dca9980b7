using EvneDor;

namespace WeeklyHunt
{
	/// <summary>
	/// One entry of "Rewards" in the WeeklyHunt config, e.g.
	/// {"Identifier":"Gems10","Type":"Gems","TypeParams":"","Amount":10,"TargetTokens":35}.
	/// TypeParams names the box tier (EMysteryBoxType) for MysteryBox rewards.
	/// </summary>
	public class RewardServerData
	{
		public string Identifier;
		public string Type;
		public string TypeParams;
		public int Amount;
		public int TargetTokens;

		public static RewardServerData CreateFromJson(object pJson)
		{
			return (RewardServerData)EvneDorTools.ConvertObject(pJson, typeof(RewardServerData));
		}
	}
}
