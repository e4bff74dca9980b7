using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// One layer of a placed node: the objects its layer data places, taken from the asset pools and
/// laid out by lane, height and distance along the node.
/// </summary>
public class TrackLayer : MonoBehaviour
{
	/// <summary>
	/// Partial removes only the items inside a range; Full removes all of a layer that has an item
	/// inside it.
	/// </summary>
	public enum RangeType
	{
		Partial,
		Full,
	}

	private struct PlacedItem
	{
		public AssetToken token;
		public Vector3 localPosition;
	}

	private List<PlacedItem> m_Items = new List<PlacedItem>();

	public Context themeContext { get; private set; }

	public void Build(TrackLayerMatrixData.Layer pLayer, Context pContext, PooledAssetProvider pPools, float pLaneWidth)
	{
		Release();
		themeContext = pContext;
		if (!string.IsNullOrEmpty(pLayer.visualisation))
		{
			themeContext = FindTrackLayerVisualisation(pLayer.visualisation) ?? pContext;
		}

		int lPickups = 0;
		for (int i = 0; i < pLayer.items.Length; ++i)
		{
			TrackLayerMatrixData.Item lItem = pLayer.items[i];
			AssetToken lToken;
			if (!pPools.TryTakeAsset(lItem.asset, themeContext, out lToken))
			{
				continue;
			}
			PlacedItem lPlaced = new PlacedItem();
			lPlaced.token = lToken;
			lPlaced.localPosition = new Vector3((lItem.lane - 1) * pLaneWidth, lItem.y, lItem.z);
			m_Items.Add(lPlaced);

			lToken.assetTransform.parent = transform;
			lToken.assetTransform.localRotation = Quaternion.identity;
			Place(lPlaced);
			if (lToken.GetCachedComponent<PickupBase>() != null)
			{
				++lPickups;
			}
		}
		GetComponent<JumpPathTrackView>().pickupCount = lPickups;
	}

	public void Release()
	{
		for (int i = 0; i < m_Items.Count; ++i)
		{
			m_Items[i].token.Return();
		}
		m_Items.Clear();
	}

	public void DestroyItems(float pMinZ, float pMaxZ, RangeType pRangeType)
	{
		bool lAnyInRange = false;
		for (int i = 0; i < m_Items.Count; ++i)
		{
			float lZ = m_Items[i].token.assetTransform.position.z;
			bool lInRange = lZ >= pMinZ && lZ <= pMaxZ;
			lAnyInRange |= lInRange;
			if (lInRange && pRangeType == RangeType.Partial)
			{
				Hide(m_Items[i]);
			}
		}
		if (lAnyInRange && pRangeType == RangeType.Full)
		{
			for (int i = 0; i < m_Items.Count; ++i)
			{
				Hide(m_Items[i]);
			}
		}
	}

	/// <summary>
	/// A boost clears what the runner would hit or collect; the track's triggers and tunnel models stay.
	/// </summary>
	private static void Hide(PlacedItem pItem)
	{
		int lLayer = pItem.token.assetGameObject.layer;
		if (lLayer == (int)GameController.GameLayers.Obstacle || lLayer == (int)GameController.GameLayers.ObstacleTrigger || lLayer == (int)GameController.GameLayers.Collectable)
		{
			pItem.token.assetGameObject.SetActive(false);
		}
	}

	public void ResetItems()
	{
		for (int i = 0; i < m_Items.Count; ++i)
		{
			Place(m_Items[i]);
		}
	}

	protected virtual Context FindTrackLayerVisualisation(string lVisualisationThemeIdentifier)
	{
		return null;
	}

	/// <summary>
	/// Enabling comes first: a pickup that was pulled by a magnet restores its own position when it
	/// is enabled, and the layer's position must win.
	/// </summary>
	private static void Place(PlacedItem pItem)
	{
		pItem.token.assetGameObject.SetActive(true);
		pItem.token.assetTransform.localPosition = pItem.localPosition;
	}
}
