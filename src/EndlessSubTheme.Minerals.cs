/// <summary>
/// The crafting minerals found in a sub-theme (kept apart as it needs the crafting classes).
/// </summary>
public partial class EndlessSubTheme
{
	public MiderelCraftable[] minerals = new MiderelCraftable[0];
}
