/*
 * Places a row of start-boost pickups at the point where a boost will end, and stretches each
 * boost so that its landing falls at the end of a track piece. Pickup activation events call
 * AddBoost, which sets the boost start and length, then TryCalculateBoostEnd walks the loaded
 * track nodes and the queued track to find a node end, and adds the extra distance to the pickup's
 * timer. Update keeps lane items cleared under the boost and near the landing site, counts down
 * the sky-coin cooldown and advances the placement state machine. Leaving the Endless state resets
 * all of this and reshuffles the pools.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class BoostPickupController : SingletonMonoBehaviour<BoostPickupController>
{
	/// <summary>
	/// Done means no pickups are placed. PendingPlacement waits until the boost end lies inside a
	/// loaded dynamic track. InTrack means pickups are spawned and held in activePickups.
	/// </summary>
	public enum PickupState
	{
		Done,
		PendingPlacement,
		InTrack
	}

	[Serializable]
	private class PickupModelData
	{
		public ePickups pickup;
		[ResourceMan.ResManAsset("Prefabs/Models/Pickups", ".prefab", null, null, null)]
		public string modelPath;
	}

	[Serializable]
	private class PickupPathPoolData
	{
		public ePickups[] pickups;
	}

	/// <summary>
	/// Holds the shuffled model entries for one start-boost tier and deals out one model path per
	/// lane.
	/// </summary>
	private class PickupPathPool
	{
		private List<BoostPickupController.PickupModelData> pool;

		private int poolPos;

		/// <summary>
		/// For each listed pickup, the last matching entry in pModelData wins. Entries with an
		/// empty modelPath are logged and left out, so the pool can be shorter than pData.pickups.
		/// </summary>
		public void SetPickups(BoostPickupController.PickupPathPoolData pData, BoostPickupController.PickupModelData[] pModelData)
		{
			this.pool = new List<BoostPickupController.PickupModelData>();
			for (int i = 0; i < pData.pickups.Length; i++)
			{
				BoostPickupController.PickupModelData pickupModelData = null;
				for (int j = 0; j < pModelData.Length; j++)
				{
					if (pModelData[j].pickup == pData.pickups[i])
					{
						pickupModelData = pModelData[j];
					}
				}
				
				if (string.IsNullOrEmpty(pickupModelData.modelPath))
				{
					Debug.LogError("BoostPickupController requires pickups with models! " + pData.pickups[i] + " did not have a model specified for this pickup");
				}
				else
				{
					this.pool.Add(pickupModelData);
				}
			}
			// Shuffles once here so that each run starts from a random order.
			Random_Shuffle.Shuffle<BoostPickupController.PickupModelData>(this.pool);
			this.poolPos = 0;
		}

		/// <summary>
		/// Takes the model paths of pool entries whose pickup is not currently enabled, and pads
		/// the list with nulls up to the lane count. It shuffles so the empty lanes land at random,
		/// then trims the extra entries from the end. Example: two usable entries and three lanes
		/// give [a, b, null], so one random lane stays empty. Five usable entries are shuffled and
		/// cut to three.
		/// </summary>
		public string[] GetNextPickupPaths(int pLaneCount)
		{
			List<string> list = new List<string>();
			for (int i = 0; i < this.pool.Count; i++)
			{
				if (!SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(this.pool[i].pickup))
				{
					list.Add(this.pool[i].modelPath);
				}
			}
			while (list.Count < pLaneCount)
			{
				list.Add(null);
			}
			Random_Shuffle.Shuffle<string>(list);
			while (list.Count > pLaneCount)
			{
				list.RemoveAt(list.Count - 1);
			}
			return list.ToArray();
		}

		public void Shuffle()
		{
			Random_Shuffle.Shuffle<BoostPickupController.PickupModelData>(this.pool);
			this.poolPos = 0;
		}
	}

	/// <summary>
	/// Update offsets the start of the under-boost clearing range by this distance and shortens its
	/// length by the same amount.
	/// </summary>
	private const int kMaxBoosts = 3;

	private const float kBoostDestroyLaneItemDistance = 80f;
	[SerializeField]
	private BoostPickupController.PickupModelData[] pickupModelData;
	[SerializeField]
	[Header("~ Debug Internal ~")]
	private float _startDistanceUnscaled;

	[SerializeField]
	private float boostLength;

	[SerializeField]
	private float boostLengthExtension;

	[SerializeField]
	private float boostOutroLength;

	[SerializeField]
	private float skyCoinCoolDown;

	[SerializeField]
	private BoostPickupController.PickupState pickupState;

	[SerializeField]
	private int startBoostCount;

	private const int kMaxActivePickups = 3;

	private List<AssetToken> activePickups;

	private float activePickupDistance;

	private BoostPickupController.PickupPathPool[] boostPickupPathPools;

	[Header("~ Boost ~")]
	[SerializeField]
	private float boostStartBufferTime = 0.5f;

	/// <summary>
	/// Multiplied by the boost speed to give boostOutroLength, the distance covered while falling
	/// after the boost. For example, 1.5 s at a speed of 40 gives 60.
	/// </summary>
	public float approximateBoostFallTime = 1.5f;

	public float landingSiteDestroyRangeAhead = 5f;

	public float landingSiteDestroyRangeBehind = 5f;

	[SerializeField]
	[Header("~ Start Boost ~")]
	private BoostPickupController.PickupPathPoolData[] boostPickups = new BoostPickupController.PickupPathPoolData[3];

	/// <summary>
	/// Neither lane-id table is read anywhere in this class.
	/// </summary>
	private int[] pickupLaneIds_3Lanes = new int[]
	{
		0,
		1,
		2
	};

	private int[] pickupLaneIds_5Lanes = new int[]
	{
		1,
		2,
		3
	};

	public float startDistanceUnscaled
	{
		get
		{
			return this._startDistanceUnscaled;
		}
		private set
		{
			this._startDistanceUnscaled = value;
		}
	}

	/// <summary>
	/// The boost end, not counting the outro. Example: start 1000, length 400 and extension 50 give
	/// 1450.
	/// </summary>
	public float endDistanceUnscaled
	{
		get
		{
			return this._startDistanceUnscaled + this.boostLength + this.boostLengthExtension;
		}
	}

	public float boostLengthExtended
	{
		get
		{
			return this.boostLength + this.boostLengthExtension;
		}
	}

	/// <summary>
	/// An extension of exactly zero, where the boost already ends on a node boundary, counts as
	/// undecided. TryCalculateBoostEnd then runs again on later frames and adds zero time each
	/// time.
	/// </summary>
	public bool isBoostEndDecided
	{
		get
		{
			return this.boostLengthExtension != 0f;
		}
	}

	/// <summary>
	/// Stays true for up to 3 seconds after a Trollcopter ends, because Update keeps resetting the
	/// cooldown to 3 while it is active.
	/// </summary>
	public bool shouldShowSkyCoins
	{
		get
		{
			return this.skyCoinCoolDown > 0f;
		}
	}

	/// <summary>
	/// Builds one pool per boostPickups tier, where tier index equals start-boost count minus one.
	/// Start calls this, so the pools and activePickups do not exist before Start.
	/// </summary>
	private void InitPickupPathPool()
	{
		this.activePickups = new List<AssetToken>(3);
		this.boostPickupPathPools = new BoostPickupController.PickupPathPool[this.boostPickups.Length];
		for (int i = 0; i < this.boostPickupPathPools.Length; i++)
		{
			this.boostPickupPathPools[i] = new BoostPickupController.PickupPathPool();
			this.boostPickupPathPools[i].SetPickups(this.boostPickups[i], this.pickupModelData);
		}
		this.pickupState = BoostPickupController.PickupState.Done;
	}

	private void ShufflePickupPools()
	{
		for (int i = 0; i < this.boostPickupPathPools.Length; i++)
		{
			this.boostPickupPathPools[i].Shuffle();
		}
	}

	/// <summary>
	/// pBoostCount is 1-based and must be in 1..boostPickups.Length. The third boost uses pool
	/// index 2.
	/// </summary>
	private string[] GetNextPickupPaths(int pBoostCount, int pLaneCount = 3)
	{
		return this.boostPickupPathPools[pBoostCount - 1].GetNextPickupPaths(pLaneCount);
	}

	/// <summary>
	/// Returns the tokens from last to first, and sets the distance to -1 to mark that nothing is
	/// placed.
	/// </summary>
	private void ReturnActivePickups()
	{
		while (this.activePickups.Count > 0)
		{
			this.activePickups[this.activePickups.Count - 1].Return();
			this.activePickups.RemoveAt(this.activePickups.Count - 1);
		}
		this.activePickupDistance = -1f;
	}

	/// <summary>
	/// Does nothing until TryCalculateBoostEnd has fixed the end. It then looks up the track node
	/// and the fraction t along it at endDistanceUnscaled.
	/// </summary>
	private void UpdatePickupState()
	{
		if (this.pickupState == BoostPickupController.PickupState.Done)
		{
			return;
		}
		if (!this.isBoostEndDecided)
		{
			return;
		}
		TrackNode trackNode;
		float t;
		bool endInTrack = SingletonMonoBehaviour<GameController>.Instance.endlessTrackController.FindDistanceInTrack(this.endDistanceUnscaled, eDistanceType.RawDistance, out trackNode, out t);
		switch (this.pickupState)
		{
		case BoostPickupController.PickupState.PendingPlacement:
			// Waits, and retries next frame, while the end point is not yet in loaded track, the
			// crafting HUD is showing, or the node is not dynamic.
			if (!endInTrack)
			{
				break;
			}
			if (UISingletonScreen<HUDEndlessPage>.Instance.m_CraftingHud.IsVisible)
			{
				break;
			}
			if (!trackNode.isDynamicTrack)
			{
				break;
			}
			DynamicTrack dynamicTrack = (DynamicTrack)trackNode.trackInstance;
			string[] nextPickupPaths = this.GetNextPickupPaths(this.startBoostCount, 3);
			for (int i = 0; i < 3; i++)
			{
				// The lane point is a linear interpolation by t between the track's first input
				// and first output connections. The lateral offset (i - 1) * LaneWidth places
				// lanes 0, 1 and 2 at -W, 0 and +W, raised to sky-coin height.
				Vector3 lanePoint = Vector3.Lerp(dynamicTrack.inputConnections[0].transform.position, dynamicTrack.outputConnections[0].transform.position, t);
				Vector3 laneOffset = new Vector3((i - 1) * SingletonMonoBehaviour<MiderelController>.Instance.LaneWidth, SingletonMonoBehaviour<MiderelController>.Instance.m_SkyCoins_Height, 0f);
				AssetToken assetToken;
				// A null path or a failed take leaves that lane empty. The state still moves to
				// InTrack even if no pickup was placed.
				if (SingletonMonoBehaviour<GameController>.Instance.endlessTrackController.builder.layerAssetPools.TryTakeAsset(nextPickupPaths[i], trackNode.themeContext, out assetToken))
				{
					assetToken.assetTransform.position = lanePoint + laneOffset;
					assetToken.assetTransform.rotation = dynamicTrack.inputConnections[0].transform.rotation;
					assetToken.assetTransform.localScale.Set(1f, 1f, 1f);
					assetToken.assetTransform.parent = this.m_Transform;
					assetToken.assetGameObject.SetActive(true);
					this.activePickups.Add(assetToken);
				}
			}
			this.SetPickupState(BoostPickupController.PickupState.InTrack);
			break;
		case BoostPickupController.PickupState.InTrack:
			// Once the end point has left the loaded track, the pickups are behind the player.
			// Moving to Done hands them back through SetPickupState.
			if (!endInTrack)
			{
				this.SetPickupState(BoostPickupController.PickupState.Done);
			}
			break;
		}
	}

	/// <summary>
	/// Any change away from InTrack returns the placed pickups, including InTrack to
	/// PendingPlacement when a new start boost arrives.
	/// </summary>
	private void SetPickupState(BoostPickupController.PickupState pNewState)
	{
		if (this.pickupState == BoostPickupController.PickupState.InTrack)
		{
			this.ReturnActivePickups();
		}
		this.pickupState = pNewState;
	}

	public override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Listens only for BoostStart and Trollcopter activation, and resets when a game state begins
	/// after Endless.
	/// </summary>
	private void Start()
	{
		SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.BoostStart, new PickupManager.PickupStateChanged(this.OnPickupStateChanged));
		SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(ePickups.Trollcopter, new PickupManager.PickupStateChanged(this.OnPickupStateChanged));
		SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += new GameController.StateChange(this.OnGameStateBegan);
		this.InitPickupPathPool();
	}

	/// <summary>
	/// Runs only during Endless play after the tutorial. The boost end is retried every frame while
	/// either boost is active, because the needed track may be queued later.
	/// </summary>
	private void Update()
	{
		if (SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.Endless)
		{
			return;
		}
		if (!SingletonMonoBehaviour<GameController>.Instance.tutorialComplete)
		{
			return;
		}
		bool trollcopterActive = SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.Trollcopter);
		bool boostStartActive = SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.BoostStart);
		if (trollcopterActive || boostStartActive)
		{
			this.TryCalculateBoostEnd();
			// kBoostDestroyLaneItemDistance is added to the start offset and subtracted from the
			// length, so the far end stays at boost end plus outro.
			// Example: start 1000, player at 1000, length 400, extension 50, outro 30 gives offset
			// 80 and length 400.
			SingletonMonoBehaviour<GameController>.Instance.endlessTrackController.DestroyLaneItems(this.boostLength + this.boostLengthExtension + this.boostOutroLength - kBoostDestroyLaneItemDistance, 0f, this.startDistanceUnscaled - SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled + kBoostDestroyLaneItemDistance, TrackNodeLayerMgr.DestroyType.UnderBoost, TrackLayer.RangeType.Partial);
			float distanceToEnd = this.endDistanceUnscaled - SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled;
			// Within 120 units of the boost end, clears items from landingSiteDestroyRangeBehind
			// to landingSiteDestroyRangeAhead around the landing point, which lies the outro
			// length past the end.
			if (this.isBoostEndDecided && distanceToEnd < 120f)
			{
				SingletonMonoBehaviour<GameController>.Instance.endlessTrackController.DestroyLaneItems(this.landingSiteDestroyRangeAhead, this.landingSiteDestroyRangeBehind, distanceToEnd + this.boostOutroLength, TrackNodeLayerMgr.DestroyType.BoostLandingPoint, TrackLayer.RangeType.Partial);
			}
		}
		// An active Trollcopter cancels any start-boost pickups, and holds the sky-coin cooldown
		// at 3 seconds.
		if (trollcopterActive)
		{
			this.skyCoinCoolDown = 3f;
			if (this.pickupState != BoostPickupController.PickupState.Done)
			{
				this.SetPickupState(BoostPickupController.PickupState.Done);
			}
		}
		else
		{
			// The cooldown decays by frame time once the Trollcopter ends, and is clamped at zero.
			this.skyCoinCoolDown -= Time.deltaTime;
			if (this.skyCoinCoolDown < 0f)
			{
				this.skyCoinCoolDown = 0f;
			}
		}
		this.UpdatePickupState();
	}

	private void OnGameStateBegan(GameController.State pOldState, GameController.State pNewState)
	{
		if (pOldState == GameController.State.Endless)
		{
			this.Reset();
		}
	}

	/// <summary>
	/// Only activation matters here. A pickup ending leaves the boost values as they are.
	/// </summary>
	private void OnPickupStateChanged(ePickups pPickup, bool pNewState)
	{
		if (pNewState)
		{
			this.AddBoost(pPickup);
		}
	}

	/// <summary>
	/// Returns any placed pickups before zeroing the boost values, then reshuffles every pool for
	/// the next run.
	/// </summary>
	private void Reset()
	{
		if (this.pickupState != BoostPickupController.PickupState.Done)
		{
			this.SetPickupState(BoostPickupController.PickupState.Done);
		}
		this.ShufflePickupPools();
		this.startDistanceUnscaled = 0f;
		this.boostLength = 0f;
		this.boostLengthExtension = 0f;
		this.skyCoinCoolDown = 0f;
		this.startBoostCount = 0;
	}

	/// <summary>
	/// Clears the extension first, so that TryCalculateBoostEnd computes a new end instead of
	/// keeping the previous boost's end.
	/// </summary>
	private void AddBoost(ePickups pPickup)
	{
		PickupManager.PickupHandler activePickupHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(pPickup);
		float upgradedDuration = SingletonMonoBehaviour<PickupManager>.Instance.GetUpgradedDuration(activePickupHandler.Pickup);
		this.boostLengthExtension = 0f;
		if (activePickupHandler.Pickup == ePickups.BoostStart)
		{
			// The count picks the pool tier in UpdatePickupState. A start boost begins at the
			// player's current distance.
			this.startBoostCount++;
			SingletonMonoBehaviour<MiderelController>.Instance.CalculateStartBoostDistances(upgradedDuration, out this.boostLength);
			this.startDistanceUnscaled = SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled;
			this.SetPickupState(BoostPickupController.PickupState.PendingPlacement);
		}
		else
		{
			// For a Trollcopter, MiderelController sets both the start distance and the length,
			// using boostStartBufferTime.
			SingletonMonoBehaviour<MiderelController>.Instance.CalculateSkyCoinDistances(upgradedDuration, this.boostStartBufferTime, out this._startDistanceUnscaled, out this.boostLength);
		}
		this.TryCalculateBoostEnd();
	}

	/// <summary>
	/// Walks forward from the current node's start, adding approximate node lengths until the sum
	/// reaches start + length + outro. It then sets the overshoot as the extension and adds it, as
	/// time, to the active pickup. Example: node start 900 with nodes of 300 and 400 gives 1200 and
	/// then 1600. A boost end of 1000 + 400 + 60 = 1460 gives an extension of 140, which is 3.5 s
	/// at speed 40. It returns false, and leaves the extension at zero, when neither the loaded
	/// nodes nor the queued track reach that far.
	/// </summary>
	private bool TryCalculateBoostEnd()
	{
		if (this.isBoostEndDecided)
		{
			return true;
		}
		bool trollcopterActive = SingletonMonoBehaviour<PickupManager>.Instance.IsPickupEnabled(ePickups.Trollcopter);
		float boostSpeed = (!trollcopterActive) ? SingletonMonoBehaviour<MiderelController>.Instance.m_BoostStartBaseVelocity : SingletonMonoBehaviour<MiderelController>.Instance.m_RocketBoostSpeed;
		TrackNode currentNode = SingletonMonoBehaviour<GameController>.Instance.endlessTrackController.currentNode;
		float approximateTravelInTrack = currentNode.GetApproximateTravelInTrack(SingletonMonoBehaviour<MiderelController>.Instance.m_MiderelTransform.position);
		// Estimates the distance at which the current node began, by subtracting how far the
		// player has travelled into it.
		float nodeStartDistance = SingletonMonoBehaviour<MiderelController>.Instance.DistanceUnscaled - currentNode.GetApproximateLengthFromTravelInTrack(approximateTravelInTrack);
		this.boostOutroLength = this.approximateBoostFallTime * boostSpeed;
		bool endFound = false;
		TrackNode trackNode = currentNode;
		float trackEndDistance = nodeStartDistance;
		float boostEndDistance = this.startDistanceUnscaled + this.boostLength + this.boostOutroLength;
		while (trackNode != null)
		{
			trackEndDistance += trackNode.GetApproxLength();
			if (trackEndDistance < boostEndDistance)
			{
				trackNode = trackNode.GetAnyChildNode();
			}
			else
			{
				endFound = true;
				break;
			}
		}
		if (!endFound)
		{
			EndlessTrackController endlessTrackController = SingletonMonoBehaviour<GameController>.Instance.endlessTrackController;
			// Continues into queued track. It stops at the first item with no positive length,
			// because the lengths after it cannot be added.
			for (int i = 0; i < endlessTrackController.trackQueueCount; i++)
			{
				if (endlessTrackController.GetTrackQueueItem(i).approxLength <= 0f)
				{
					break;
				}
				trackEndDistance += endlessTrackController.GetTrackQueueItem(i).approxLength;
				if (trackEndDistance >= boostEndDistance)
				{
					endFound = true;
					break;
				}
			}
		}
		if (endFound)
		{
			this.boostLengthExtension = trackEndDistance - boostEndDistance;
			float extensionTime = this.boostLengthExtension / boostSpeed;
			// trackNode is null only when the end was found in the queue, which the log shows as
			// "(Queued)".
			MoonBug.Log(string.Format("[StartBoost] Extended to end of TrackNode: {0} by {1} unscaledMeters and {2} seconds of boost pickup", (!(trackNode != null)) ? "(Queued)" : trackNode.name, this.boostLengthExtension, extensionTime), false);
			PickupManager.PickupHandler pickupHandler;
			if (trollcopterActive)
			{
				pickupHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(ePickups.Trollcopter);
			}
			else
			{
				pickupHandler = SingletonMonoBehaviour<PickupManager>.Instance.GetActivePickupHandler(ePickups.BoostStart);
			}
			pickupHandler.AddTime(extensionTime);
		}
		return endFound;
	}
}
