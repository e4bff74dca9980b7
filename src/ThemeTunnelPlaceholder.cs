/*
 * Spawns a tunnel entrance model at this object's position and rotation while it is enabled, and
 * destroys the model when it is disabled. The prefab comes from a static provider keyed by
 * tunnelId; if no provider is subscribed, nothing spawns.
 */
using System;
using UnityEngine;

public class ThemeTunnelPlaceholder : MonoBehaviour
{
	public static event Func<int, GameObject> GetTunnelEntranceModelPrefabFunc;
	
	[SerializeField] private int _tunnelId;
	
	public int tunnelId { get { return _tunnelId; } private set { _tunnelId = value; } }

	public Transform Transform;
	
	GameObject tunnelModel;

	void Awake()
	{
		// Awake runs before OnEnable, so the cached Transform is set before OnEnable places the
		// model with it.
		Transform = transform;
	}

	public void OnEnable()
	{
		if (GetTunnelEntranceModelPrefabFunc != null)
		{
			tunnelModel = GameObject.Instantiate(GetTunnelEntranceModelPrefabFunc(tunnelId)) as GameObject;
			tunnelModel.transform.position = Transform.position;
			tunnelModel.transform.rotation = Transform.rotation;
			tunnelModel.SetActive(true);
		}
	}

	public void OnDisable()
	{
		if (tunnelModel != null)
		{
			Destroy(tunnelModel);
		}
	}
}
