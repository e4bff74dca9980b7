using System.Collections.Generic;
using UnityEngine;
using EvneDor.Store.Core;

namespace BrivaRo.Store {
	/// <summary>
	/// Wraps StoreItems that all have the same Cost (one or more InAppPurchaseCost, all with the same identifier).  Describes the things purchaseable together for a single one of that Cost
	/// </summary>
	internal class ProductInfo {
		/// <summary>
		/// Every item in this list shares the IAP identifier of m_Cost, and the first entry decides
		/// Consumable for the whole group.
		/// </summary>
		private List<StoreItem> m_Items;
		private InAppPurchaseCost m_Cost;

		public ProductInfo( StoreItem lItem ) {
			m_Items = new List<StoreItem>( ) { lItem };
			// Only the first InAppPurchaseCost on the item is copied into m_Cost; any further ones
			// are logged and ignored. m_Cost stays null when the item has none.
			for ( int i = 0; i < lItem.Costs.Length; ++i ) {
				if ( lItem.Costs[ i ] is InAppPurchaseCost ) {
					if ( m_Cost == null ) {
						m_Cost = new InAppPurchaseCost( );
						m_Cost.Encrypt( );
						m_Cost.decryptediOS = ( lItem.Costs[ i ] as InAppPurchaseCost ).decryptediOS;
						m_Cost.decryptedGooglePlay = ( lItem.Costs[ i ] as InAppPurchaseCost ).decryptedGooglePlay;
						m_Cost.decryptedAmazon = ( lItem.Costs[ i ] as InAppPurchaseCost ).decryptedAmazon;
						m_Cost.IsNonConsumable = ( lItem.Costs[ i ] as InAppPurchaseCost ).IsNonConsumable;
					} else {
						Debug.LogError( string.Format( "Did not expect multiple In App Purchase costs on one StoreItem. Store Item: {0} {1}", lItem.ItemId, lItem.Name ) );
					}
				}
			}
			// A mismatch between the cost's IsNonConsumable flag and the item's Consumable flag is
			// only logged; the item is still kept as the first entry.
			if ( m_Cost != null && m_Cost.IsNonConsumable != !lItem.Consumable ) {
				Debug.LogError( string.Format( "Did not expect Consumable store item with non-consumable InAppPurchase cost. Store Item: {0} {1}", lItem.ItemId, lItem.Name ) );
			}
		}
		/// <summary>
		/// The fixed IAP identifier for the Cost of all StoreItems in the m_Items list.
		/// </summary>
		public string IAPIdentifier { get { return GetIAPIdentifier( m_Cost ); } }

		/// <summary>
		/// Do the StoreItems in m_Items represent a consumable (True) or non-consumable (False) Cost object
		/// </summary>
		public bool Consumable { get { return m_Items[ 0 ].Consumable; } }

		/// <summary>
		/// The first StoreItem added to the m_Items list.
		/// </summary>
		public StoreItem FirstItem { get { return m_Items[ 0 ]; } }

		/// <summary>
		/// The Google Play identifier is the grouping key on every platform.
		/// </summary>
		public static string GetIAPIdentifier( InAppPurchaseCost lCost ) {
			return lCost.decryptedGooglePlay;
		}
			
		/// <summary>
		/// Returns null when the item has no InAppPurchaseCost, including when Costs is empty.
		/// </summary>
		public static InAppPurchaseCost GetFirstInAppPurchaseCost( StoreItem lStoreItem ) {
			InAppPurchaseCost lResult = null;
			for ( int i = 0; i < lStoreItem.Costs.Length; ++i ) {
				lResult = lStoreItem.Costs[ i ] as InAppPurchaseCost;
				if ( lResult != null )
					break;
			}
			return lResult;
		}

		/// <summary>
		/// Add a StoreItem to the list obeying these rules:
		/// 1. Non-Consumables cannot be added
		/// 2. The StoreItem contains a single InAppPurchseCost
		/// 3. The InAppPurchase cost item has the same IAPIdentifier as those in the list
		/// 4. The IsNonConsumable value in the InAppPurchase cost item maps to this.Consumable correctly
		/// </summary>
		public void AddItem( StoreItem lItem ) {
			// Consumable comes from the first item, so a non-consumable group never grows past one
			// item.
			if ( !Consumable ) {
				Debug.LogError( string.Format( "Non-Consumable item costs cannot have multiple StoreItems associated with them, as there would be no way to tell which StoreItem should be used when purchases occur through 'RestorePurchases'. Ignoring: {0} {1}", lItem.ItemId, lItem.Name ) );
				return;
			}
			InAppPurchaseCost lIAPCost = null;
			for ( int i = 0; i < lItem.Costs.Length; ++i ) {
				if ( lItem.Costs[ i ] is InAppPurchaseCost ) {
					if ( lIAPCost == null ) {
						lIAPCost = ( InAppPurchaseCost )lItem.Costs[ i ];
					} else {
						Debug.LogError( string.Format( "Did not expect multiple In App Purchase costs on one StoreItem. Store Item: {0} {1}", lItem.ItemId, lItem.Name ) );
					}
				}
			}
			// Each rejected item is logged and dropped; no exception is raised and the list stays
			// unchanged.
			if ( GetIAPIdentifier( lIAPCost ) == IAPIdentifier ) {
				if ( lItem.Consumable ) {
					// Consumable is already true here, so this requires the added cost's
					// IsNonConsumable to be false.
					if ( lIAPCost.IsNonConsumable == !Consumable ) {
						m_Items.Add( lItem );
					} else {
						Debug.LogError( string.Format( "Mismatch between orignial item and item being added. Item being added should have costs that are consumable: {0} {1}", lItem.ItemId, lItem.Name ) );
					}
				} else {
					Debug.LogError( string.Format( "Mismatch between orignial item and item being added. Item being added should be consumable: {0} {1}", lItem.ItemId, lItem.Name ) );
				}
			} else {
				Debug.LogError( string.Format( "Did not expect store items to be added with different IAP Identifiers. Expected {0} Got {1} in item: {2} {3}", IAPIdentifier, GetIAPIdentifier( lIAPCost ), lItem.ItemId, lItem.Name ) );
			}
		}
	}
}
