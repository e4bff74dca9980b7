// Stand-in for NGUI's NGUITools: adding children, finding components and cameras, playing UI sounds.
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
}
