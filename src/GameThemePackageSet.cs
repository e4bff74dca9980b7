using UnityEngine;
using ValidationUtility;

/// <summary>
/// The theme packages the game can run with; GameController picks one by index.
/// </summary>
public class GameThemePackageSet : ScriptableObject, IValidatable
{
	public GameThemePackage[] gameThemePackages = new GameThemePackage[0];

	public void RunValidation()
	{
		if (gameThemePackages.Length == 0)
		{
			throw new ValidationException("Expected at least one game theme package in " + name, (GameObject)null);
		}
		for (int i = 0; i < gameThemePackages.Length; ++i)
		{
			gameThemePackages[i].RunValidation();
		}
	}
}
