using System;
using ResourceMan;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// A bundle in memory. Its files are the folder Resources/AssetBundles/(name)/, listed in the
	/// folder's index.
	/// </summary>
	public class LoadedAssetBundle
	{
		public string name { get; private set; }
		public string folder { get; private set; }

		public LoadedAssetBundle(string pName)
		{
			name = pName;
			folder = AssetBundleManager.kBundlesFolder + pName + "/";
		}

		public string[] GetAllAssetNames()
		{
			return ResMan.FileIndex.Load(folder + "index").files;
		}

		public UnityEngine.Object LoadAsset(string pAssetName, Type pType)
		{
			return ResMan.LoadResource(folder + pAssetName, pType);
		}
	}
}
