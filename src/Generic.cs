using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Hierarchy helpers shared by the screens and managers.
/// </summary>
public static class Generic
{
	/// <summary>
	/// Children are detached before they are destroyed, so a grid repositioned in the same frame
	/// no longer counts them.
	/// </summary>
	public static void DestroyChildren(this Transform pParent)
	{
		if (pParent == null)
		{
			return;
		}
		for (int i = pParent.childCount - 1; i >= 0; i--)
		{
			Transform lChild = pParent.GetChild(i);
			lChild.parent = null;
			Object.Destroy(lChild.gameObject);
		}
	}

	public static void DestroyChildren(GameObject pParent)
	{
		if (pParent != null)
		{
			DestroyChildren(pParent.transform);
		}
	}

	/// <summary>
	/// Parents pChild under pParent with an identity local transform.
	/// </summary>
	public static void ObjectAttach(Transform pChild, Transform pParent)
	{
		pChild.parent = pParent;
		ObjectLocalReset(pChild);
	}

	public static void Attach(this Transform pChild, Transform pParent)
	{
		ObjectAttach(pChild, pParent);
	}

	public static void ObjectLocalReset(this Transform pTransform)
	{
		pTransform.localPosition = Vector3.zero;
		pTransform.localRotation = Quaternion.identity;
		pTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Puts pObject and everything below it on pLayer.
	/// </summary>
	public static void ForceLayer(this GameObject pObject, int pLayer)
	{
		UIUtil.SetLayerRecursive(pObject, pLayer);
	}

	public static void HideChildren(Transform pParent, bool pHide = true)
	{
		for (int i = 0; i < pParent.childCount; i++)
		{
			pParent.GetChild(i).gameObject.SetActive(!pHide);
		}
	}

	/// <summary>
	/// The first component of pType in the scene, inactive objects included (FindObjectsOfTypeAll
	/// leaves prefab assets out).
	/// </summary>
	public static Object FindSceneObject(Type pType)
	{
		Object[] lObjects = Resources.FindObjectsOfTypeAll(pType);
		for (int i = 0; i < lObjects.Length; i++)
		{
			if (lObjects[i] is Component)
			{
				return lObjects[i];
			}
		}
		return null;
	}
}
