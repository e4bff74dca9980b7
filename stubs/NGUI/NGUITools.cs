// Stand-in for NGUI's NGUITools: adding children, finding components and cameras, playing UI sounds.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	private static AudioSource mSoundSource;

	/// <summary>Instantiates the prefab under the parent with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject lChild = Object.Instantiate(prefab) as GameObject;
		if (lChild != null && parent != null)
		{
			Transform lTransform = lChild.transform;
			lTransform.parent = parent.transform;
			lTransform.localPosition = Vector3.zero;
			lTransform.localRotation = Quaternion.identity;
			lTransform.localScale = Vector3.one;
			lChild.layer = parent.layer;
		}
		return lChild;
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once, so it no longer counts as a child.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject lObject = obj as GameObject;
		if (lObject != null)
		{
			lObject.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	/// <summary>NGUI rebuilds a panel's meshes here; nothing is drawn in this stand-in, so there is nothing to build.</summary>
	public static void ImmediatelyCreateDrawCalls(GameObject root)
	{
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform lTransform = go != null ? go.transform : null; lTransform != null; lTransform = lTransform.parent)
		{
			T lComponent = lTransform.GetComponent<T>();
			if (lComponent != null)
			{
				return lComponent;
			}
		}
		return null;
	}

	/// <summary>The main camera if it draws the layer, else the first enabled camera that does.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int lMask = 1 << layer;
		Camera lCamera = Camera.main;
		if (lCamera != null && (lCamera.cullingMask & lMask) != 0)
		{
			return lCamera;
		}
		Camera[] lCameras = Camera.allCameras;
		for (int i = 0; i < lCameras.Length; i++)
		{
			if (lCameras[i] != null && lCameras[i].enabled && (lCameras[i].cullingMask & lMask) != 0)
			{
				return lCameras[i];
			}
		}
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		if (mSoundSource == null)
		{
			GameObject lObject = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(lObject);
			mSoundSource = lObject.AddComponent<AudioSource>();
		}
		mSoundSource.pitch = pitch;
		mSoundSource.PlayOneShot(clip, volume);
		return mSoundSource;
	}

	internal static List<Transform> GetLayoutChildren(Transform parent, bool activeOnly)
	{
		List<Transform> lList = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform lChild = parent.GetChild(i);
			if (!activeOnly || lChild.gameObject.activeSelf)
			{
				lList.Add(lChild);
			}
		}
		return lList;
	}

	/// <summary>Sorts layout children: 1 by name, 2 left to right, 3 top to bottom; 0 keeps their order.</summary>
	internal static void SortLayoutChildren(List<Transform> list, int sorting)
	{
		switch (sorting)
		{
		case 1:
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			break;
		case 2:
			list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
			break;
		case 3:
			list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
			break;
		}
	}
}
