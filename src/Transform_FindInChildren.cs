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

	/// <summary>
	/// The T on the object named pName below pParent, remembered in pFound until it is destroyed.
	/// </summary>
	public static T FindNamed<T>(this Transform pParent, System.Collections.Generic.Dictionary<string, Component> pFound, string pName) where T : Component
	{
		string lKey = typeof(T).Name + ":" + pName;
		Component lFound;
		if (!pFound.TryGetValue(lKey, out lFound) || lFound == null)
		{
			Transform lObject = FindInChildren(pParent, pName);
			lFound = lObject != null ? lObject.GetComponent<T>() : null;
			pFound[lKey] = lFound;
		}
		return lFound as T;
	}
}
