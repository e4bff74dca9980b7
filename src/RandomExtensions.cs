/// <summary>
/// Float draws from System.Random.
/// </summary>
public static class RandomExtensions
{
	public static float NextFloat(this System.Random pRandom, float pMin, float pMax)
	{
		return pMin + (float)pRandom.NextDouble() * (pMax - pMin);
	}
}
