/*
 * Keeps static data documents, called sectors, available from two sources. One source is JSON text
 * assets shipped under Resources at PreCache/<client build type>/<sector>, each with a
 * "<sector>.metadata" asset beside it. The other is PlayerPrefs under "Cache.<sector>.file" and
 * "Cache.<sector>.metadata". Reads use the PlayerPrefs copy unless it is absent or older than the
 * sector's minimum version. UpdateStaticData sends the variation and timestamp of the copy in use
 * to the server, and any accepted newer document is written to PlayerPrefs, so later loads prefer
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo;
using BrivaRo.Utils;
using FuzzNetRequests = EvneDor.StaticDataAPI.Core;
using MiniJSON;
using EvneDor;
using System.Linq;

public class CacheManager : ScriptableObject {
	/// <summary>
	/// Each document stores its own version under this key, and a missing key is treated as version
	/// 0.
	/// </summary>
	const string kStaticDataVersionKey = "_StaticDataVersion";

	static CacheManager _Instance;
	[SerializeField]
	string targetServerAddress = "toybox.gameserver.example:6500";

	[Tooltip("The complete list of ClientBuildTypes that could be defined in BuildConfig.")]
	[SerializeField]
	public string[] clientBuildTypes = new string[] { "Default" };

	[Tooltip("The list of static data documents to cache.")]
	[SerializeField]
	StaticDataDescriptor[] staticDataSectors = new StaticDataDescriptor[] {
		new StaticDataDescriptor{ SectorName = "GenericConfiguration", MinimumStaticDataVersion = 1 }
	};

	/// <summary>
	/// Relative to a Resources folder, and used for runtime loads.
	/// </summary>
	static string _CacheResourcesPath = "PreCache/";
	/// <summary>
	/// The same folder as an asset path in the project, built on the resources path.
	/// </summary>
	static string _CacheProjectPath = "Assets/PreCached/Resources/" + _CacheResourcesPath;

	/// <summary>
	/// Loads the asset once and keeps it. If no asset exists at PreCache/CacheManager, the result
	/// stays null and the load is tried again on each access.
	/// </summary>
	public static CacheManager Instance {
		get {
			if (_Instance == null) {
				_Instance = Resources.Load<CacheManager>(_CacheResourcesPath + "CacheManager");
			}
			return _Instance;
		}
	}

	public TextAsset LoadCachedTextAsset(string sectorName, string clientBuildType = null) {
		string resourcePath = GetFileResourcePath(sectorName, clientBuildType);
		return Resources.Load<TextAsset>(resourcePath);
	}

	CacheMetaData LoadCachedMetaData(string sectorName, string clientBuildType = null) {
		var data = LoadCachedTextAsset(sectorName + ".metadata", clientBuildType);
		return JsonUtility.FromJson<CacheMetaData>(data.text);
	}

	Dictionary<string,object> LoadCachedFile(string sectorName, string clientBuildType = null) {
		var data = LoadCachedTextAsset(sectorName, clientBuildType);
		return Json.Deserialize(data.text) as Dictionary<string,object>;
	}

	/// <summary>
	/// Returns null when the key is missing or empty, which makes the shipped file the chosen
	/// source.
	/// </summary>
	CacheMetaData LoadPrefsFileMetaData(IPlayerPrefsAdaptor playerPrefs, string sectorName) {
		string json = playerPrefs.GetString(string.Format("Cache.{0}.metadata", sectorName), null);
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		return JsonUtility.FromJson<CacheMetaData>(json);
	}

	Dictionary<string,object> LoadPrefsFile(IPlayerPrefsAdaptor playerPrefs, string sectorName) {
		string json = playerPrefs.GetString(string.Format("Cache.{0}.file", sectorName), null);
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		return Json.Deserialize(json) as Dictionary<string,object>;
	}

	/// <summary>
	/// Data is stored through MiniJSON and metadata through JsonUtility, matching the parsers that
	/// LoadPrefsFile and LoadPrefsFileMetaData use.
	/// </summary>
	void SavePrefsFile(IPlayerPrefsAdaptor playerPrefs, StaticDataDescriptor sector, CacheMetaData metaData, Dictionary<string,object> staticData) {
		playerPrefs.SetString(string.Format("Cache.{0}.file", sector.SectorName), Json.Serialize(staticData));
		playerPrefs.SetString(string.Format("Cache.{0}.metadata", sector.SectorName), JsonUtility.ToJson(metaData));
	}

	/// <summary>
	/// A null build type falls back to BuildConfig's "ClientBuildType". For example, sector
	/// "GenericConfiguration" with "Default" gives "PreCache/Default/GenericConfiguration".
	/// </summary>
	string GetFileResourcePath(string sectorName, string clientBuildType = null) {
		if (clientBuildType == null) {
			clientBuildType = BuildConfig.GetData("ClientBuildType");
		}
		return _CacheResourcesPath + clientBuildType + "/" + sectorName;
	}
	/// <summary>
	/// With the same inputs this gives
	/// "Assets/PreCached/Resources/PreCache/Default/GenericConfiguration".
	/// </summary>
	string GetFileDataPath(string sectorName, string clientBuildType) {
		if (clientBuildType == null) {
			clientBuildType = BuildConfig.GetData("ClientBuildType");
		}
		return _CacheProjectPath + clientBuildType + "/" + sectorName;
	}

	/// <summary>
	/// Metadata is returned only if the response's version reaches the sector minimum. With a
	/// minimum of 1, a response lacking the version key counts as 0 and yields null, so the caller
	/// keeps the previous data.
	/// </summary>
	CacheMetaData CreateMetaDataFromResponse(FuzzNetRequests.GetStaticDataResponse response, StaticDataDescriptor sector) {
		long version;
		if (!DictionaryUtils.TryGetValue<long>(response.StaticData, kStaticDataVersionKey, out version)) {
			Debug.LogError("[CacheMgr] Expected all StaticData to have a '" + kStaticDataVersionKey + "' property. Defaulting to version 0 for: " + sector.SectorName + " variation: " + response.VariationName);
			version = 0;
		}

		if (version >= sector.MinimumStaticDataVersion) {
			return new CacheMetaData {
				Timestamp = response.TimeStamp,
				VariationName = response.VariationName,
				ServerType = EvneDor.FuzzNetterManager.Instance.ServerType,
				StaticDataVersion = version,
			};
		} else {
			Debug.LogError("[CacheMgr] Ignoring latest static data from server as it has an older StaticDataVersion than the client requires. " +
				"This shouldn't happen. The server should always be providing versions that match client requirements. Sector: " + sector.SectorName + " Variation: " + response.VariationName + " ServerVersion: " + version + " ClientMinimumVersion: " + sector.MinimumStaticDataVersion);
			return null;
		}
	}

	/// <summary>
	/// The PlayerPrefs copy wins unless it is missing or too old. For example, a stored version of
	/// 2 with a minimum of 3 selects the shipped file.
	/// </summary>
	bool UseStaticDataFromFileCache(StaticDataDescriptor sector, CacheMetaData fileMetaData, CacheMetaData playerPrefsMetaData) {
		if (playerPrefsMetaData == null) {
			return true;
		}
		return playerPrefsMetaData.StaticDataVersion < sector.MinimumStaticDataVersion;
	}

	/// <summary>
	/// Uses the same choice as LoadStaticData, so the metadata matches the copy that is actually
	/// read.
	/// </summary>
	CacheMetaData LoadMetaData(IPlayerPrefsAdaptor playerPrefs, string sectorName) {
		var sector = FindStaticDataDescriptor(sectorName);
		var prefsMetaData = LoadPrefsFileMetaData(playerPrefs, sectorName);
		var fileMetaData = LoadCachedMetaData(sectorName);

		return UseStaticDataFromFileCache(sector, fileMetaData, prefsMetaData) ? fileMetaData : prefsMetaData;
	}

	/// <summary>
	/// Exact, case-sensitive match on SectorName; returns null for a sector not listed in the
	/// asset.
	/// </summary>
	StaticDataDescriptor FindStaticDataDescriptor(string sectorName) {
		for (int i = 0; i < staticDataSectors.Length; ++i) {
			if (staticDataSectors[i].SectorName == sectorName) {
				return staticDataSectors[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns true when the data came from the shipped file and false when it came from
	/// PlayerPrefs. A shipped file below the minimum version only logs an error and is still
	/// returned. data is null when the chosen source has nothing, which is also logged.
	/// </summary>
	public bool LoadStaticData(IPlayerPrefsAdaptor playerPrefs, string sectorName, out Dictionary<string,object> data) {
		var sector = FindStaticDataDescriptor(sectorName);
		var prefsMetaData = LoadPrefsFileMetaData(playerPrefs, sectorName);
		var fileMetaData = LoadCachedMetaData(sectorName);

		bool loadFromFile = UseStaticDataFromFileCache(sector, fileMetaData, prefsMetaData);

		if (loadFromFile) {
			data = LoadCachedFile(sectorName);

			long version;
			if (!DictionaryUtils.TryGetValue<long>(data, kStaticDataVersionKey, out version)) {
				version = 0;
			}

			if (version < sector.MinimumStaticDataVersion) {
				Debug.LogError("[CacheMgr] Cached data needs updating in client! Its StaticDataVersion is lower than the client requires (set in CacheManager.asset) " +
					"Sector: " + sectorName + " Variation: " + fileMetaData.VariationName + " FileVersion: " + fileMetaData.StaticDataVersion + " ClientMinimumVersion: " + sector.MinimumStaticDataVersion);
			}
		} else {
			data = LoadPrefsFile(playerPrefs, sectorName);
		}

		if (data == null) {
			Debug.LogError("[CacheMgr] Unable to load data for cache: " + sectorName + " from :" + (loadFromFile ? "File" : "PlayerPrefs"));
		}
		return loadFromFile;
	}

	public delegate void UpdatedStaticData(CacheMetaData metaData, Dictionary<string,object> data);
    /// <summary>
    /// An unknown sector is logged and onComplete is never called. On a server error the callback
    /// also returns without calling onComplete. Otherwise onComplete gets the new metadata and data
    /// when a full, new-enough document arrives. In any other case it gets the previous metadata
    /// and null data.
    /// </summary>
    public void UpdateStaticData(BasicFuzzNetter fuzzNetter, IPlayerPrefsAdaptor playerPrefs, string sectorName, UpdatedStaticData onComplete) {
        var sectorDesc = FindStaticDataDescriptor(sectorName);
        if (sectorDesc == null) {
            Debug.LogError("Unknown static data sector: " + sectorName);
            return;
        }

        CacheMetaData previousMetaData = LoadMetaData(playerPrefs, sectorName);
        var request = new FuzzNetRequests.GetStaticDataRequestIfNewer {
            DocumentName = sectorName,
            VariationName = previousMetaData.VariationName,
            TimeStamp = previousMetaData.Timestamp,
			fuzznetRequestCompleteCallback = req => {
				// Because of the option set on Send, transport failures arrive here as well as
				// server errors.
				if (req.fuzznetError != null) {
					Debug.LogError("[CacheManager] Failed to download data for file:" + sectorName + " from server:" + FuzzNetterManager.Instance.ServerType + " failed with error: " + req.fuzznetError.message);
					return;
				}
				Dictionary<string,object> resultData = null;
				CacheMetaData resultMetaData = null;
				if (req.fuzznetResponse is FuzzNetRequests.GetStaticDataResponse) {
					var actualResponse = (FuzzNetRequests.GetStaticDataResponse)req.fuzznetResponse;
					resultMetaData = CreateMetaDataFromResponse(actualResponse, sectorDesc);
					if (resultMetaData != null) {
						// Saved before onComplete runs, so code in the callback that reloads the
						// sector finds the new copy.
						SavePrefsFile(playerPrefs, sectorDesc, resultMetaData, actualResponse.StaticData);
						resultData = actualResponse.StaticData;
					} else {
					}
				} else if (req.fuzznetResponse is FuzzNetRequests.GetStaticDataTimeStampResponse) {
					var actualResponse = (FuzzNetRequests.GetStaticDataTimeStampResponse)req.fuzznetResponse;
				} else {
					Debug.LogError("Unexpected response from server: " + req.fuzznetResponse);
				}
				if (onComplete != null) {
					onComplete(resultMetaData != null ? resultMetaData : previousMetaData, resultData);
				}
			}
		};
		// networkErrorAsFuzzNetError routes connection failures into req.fuzznetError instead of
		// some other path.
		fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
    }

	[System.Serializable]
	public class StaticDataDescriptor {
		public string SectorName;
		/// <summary>
		/// Lowest document version the client accepts, both from the shipped or stored copies and
		/// from server responses.
		/// </summary>
		public int MinimumStaticDataVersion;
	}

}
