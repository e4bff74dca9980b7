using UnityEngine;

public static class Transform_FindInChildren
{
	/// <summary>
	/// Depth-first search below pParent, inactive children included, for an object named pName.
	/// </summary>
	public static Transform FindInChildren(this Transform pParent, string pName)
	{
		for (int i = 0; i < pParent.childCount; i++)
		{
			Transform lChild = pParent.GetChild(i);
			if (lChild.name == pName)
			{
				return lChild;
			}
			Transform lFound = FindInChildren(lChild, pName);
			if (lFound != null)
			{
				return lFound;
			}
		}
		return null;
	}
}
