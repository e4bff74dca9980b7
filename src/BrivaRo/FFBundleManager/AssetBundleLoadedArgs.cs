namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Passed to a load's callback; loadedBundle is null when the bundle could not be loaded.
	/// </summary>
	public class AssetBundleLoadedArgs
	{
		public AssetBundleLoadOperation operation { get; private set; }
		public LoadedAssetBundle loadedBundle { get; private set; }
		public string bundleName { get; private set; }

		public AssetBundleLoadedArgs(AssetBundleLoadOperation pOperation, LoadedAssetBundle pLoadedBundle, string pBundleName)
		{
			operation = pOperation;
			loadedBundle = pLoadedBundle;
			bundleName = pBundleName;
		}
	}
}
