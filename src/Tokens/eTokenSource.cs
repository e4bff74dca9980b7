namespace Tokens
{
	/// <summary>
	/// Where a token type's tokens are earned.
	/// </summary>
	public enum eTokenSource
	{
		MysteryBox,
		Crafting
	}
}
