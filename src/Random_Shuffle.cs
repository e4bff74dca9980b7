using System.Collections.Generic;

public static class Random_Shuffle
{
	/// <summary>
	/// Fisher-Yates shuffle in place, drawing from UnityEngine.Random so a seed repeats the order.
	/// </summary>
	public static void Shuffle<T>(this IList<T> pList)
	{
		for (int i = pList.Count - 1; i > 0; i--)
		{
			int lOther = UnityEngine.Random.Range(0, i + 1);
			T lValue = pList[i];
			pList[i] = pList[lOther];
			pList[lOther] = lValue;
		}
	}
}
