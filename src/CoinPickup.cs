/*
 * Represents a collectible coin that registers itself with PickupManager while it exists. It can
 * switch between its normal model and a multiplier model, and records its horizontal distance from
 * the world origin each time it is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class CoinPickup : PickupBase
{
	public static float rotationSpeed = 180f;

	public static float offsetFactor = 10f;

	[Header("~ Setup ~")]
	public Transform coinTransform;

	public MeshRenderer glowRenderer;

	public GameObject coinModel;

	[FormerlySerializedAs("footballModel")]
	public GameObject coinMultiplierModel;

	[NonSerialized]
	[Header("~Internal~")]
	public Transform glowTrans;

	public float distance;

	public float localRotOffset;

	public override void Awake()
	{
		base.Awake();
		this.m_CoinPickup = this;
		this.glowTrans = this.glowRenderer.transform;
		this.SetCoinMultiplierModel(false);
		SingletonMonoBehaviour<PickupManager>.Instance.RegisterCoin(this);
	}

	public override void OnDestroy()
	{
		// The manager may already be destroyed during teardown, so deregistration is skipped in
		// that case.
		if (SingletonMonoBehaviour<PickupManager>.Instance != null)
		{
			SingletonMonoBehaviour<PickupManager>.Instance.DeregisterCoin(this);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Does nothing when no multiplier model is assigned, so the plain coin model stays visible.
	/// </summary>
	public void SetCoinMultiplierModel(bool pEnabled)
	{
		if (this.coinMultiplierModel != null)
		{
			this.coinModel.SetActive(!pEnabled);
			this.coinMultiplierModel.SetActive(pEnabled);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// The distance is measured on the XZ plane only. For example, a coin at (3, 5, 4) gives 5,
		// and its height is ignored.
		this.distance = Vector3.Distance(new Vector3(this.coinTransform.position.x, 0f, this.coinTransform.position.z), Vector3.zero);
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}
}
