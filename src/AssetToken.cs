/*
 * Wraps one pooled instance together with its owning pool, so whoever holds it can hand it back
 * through Return. It also caches component lookups by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pooled instance while it is taken; Return hands it back to its pool.
/// </summary>
public class AssetToken
{
	private AssetPool m_Pool;
	/// <summary>
	/// A component missing from the instance is stored as null too, so later requests for that type
	/// return null without searching again.
	/// </summary>
	private Dictionary<Type, Component> m_Components = new Dictionary<Type, Component>();

	public GameObject assetGameObject { get; private set; }
	public Transform assetTransform { get; private set; }
	public bool warmed { get; set; }

	public AssetToken(AssetPool pPool, GameObject pInstance)
	{
		m_Pool = pPool;
		assetGameObject = pInstance;
		assetTransform = pInstance.transform;
	}

	public T GetCachedComponent<T>() where T : Component
	{
		Component lComponent;
		if (!m_Components.TryGetValue(typeof(T), out lComponent))
		{
			lComponent = assetGameObject.GetComponent<T>();
			m_Components[typeof(T)] = lComponent;
		}
		return lComponent as T;
	}

	public void Return()
	{
		m_Pool.Return(this);
	}
}
