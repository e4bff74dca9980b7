using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace EvneDor.Store.Core
{
	/// <summary>
	/// Hands out the store fronts last downloaded (kept in player prefs) or, before any download, the
	/// copy bundled under Resources/Store/StoreFronts.json, then asks the backend for newer ones.
	/// </summary>
	public static class StoreDataCacheManager
	{
		private const string kCacheKey = "StoreDataCache";
		private const string kBundledResource = "Store/StoreFronts";

		/// <summary>
		/// The callback runs at once with the cached fronts (never null) and again only if the
		/// backend answers with fronts, which then replace the cache. A null netter skips the
		/// download.
		/// </summary>
		public static void GetCachedStoreData(BasicFuzzNetter pFuzzNetter, Action<GetStoreFrontsResponse> pCallback)
		{
			pCallback(LoadCachedStoreData());
			if (pFuzzNetter == null)
			{
				return;
			}

			GetStoreFronts lRequest = new GetStoreFronts();
			lRequest.fuzznetRequestCompleteCallback = lRequestDone =>
			{
				GetStoreFrontsResponse lResponse = lRequestDone.fuzznetResponse as GetStoreFrontsResponse;
				if (lRequestDone.fuzznetError != null || lResponse == null || lResponse.StoreFronts == null)
				{
					Debug.Log("[StoreDataCacheManager] Store fronts not refreshed, keeping the cached copy.");
					return;
				}
				Dictionary<string, object> lJson = new Dictionary<string, object>();
				lJson["StoreFronts"] = EvneDorTools.ToJsonObject(lResponse.StoreFronts);
				PlayerPrefs.SetString(kCacheKey, Json.Serialize(lJson));
				PlayerPrefs.Save();
				pCallback(lResponse);
			};
			pFuzzNetter.Send(lRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
		}

		private static GetStoreFrontsResponse LoadCachedStoreData()
		{
			string lJson = PlayerPrefs.GetString(kCacheKey, null);
			if (string.IsNullOrEmpty(lJson))
			{
				lJson = Resources.Load<TextAsset>(kBundledResource).text;
			}
			GetStoreFrontsResponse lResponse = new GetStoreFrontsResponse();
			lResponse.Deserialise((Dictionary<string, object>)Json.Deserialize(lJson));
			return lResponse;
		}
	}
}
