namespace WeeklyHunt
{
	/// <summary>
	/// Parsed by name from the reward's "Type" in the config.
	/// </summary>
	public enum eRewardType
	{
		Coins,
		Gems,
		StartBoost,
		ScoreBoost,
		MysteryBox
	}
}
