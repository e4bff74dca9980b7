using System;
using UnityEngine;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// Loads a bundle and then one named asset of a type from it.
	/// </summary>
	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private string m_AssetName;
		private Type m_Type;
		private UnityEngine.Object m_Asset;

		public AssetBundleLoadAssetOperation(string pBundleName, string pAssetName, Type pType, int pQueue, Action<AssetBundleLoadedArgs> pOnLoaded)
			: base(pBundleName, pQueue, pOnLoaded)
		{
			m_AssetName = pAssetName;
			m_Type = pType;
		}

		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return m_Asset as T;
		}

		protected override void OnBundleLoaded(LoadedAssetBundle pBundle)
		{
			if (m_AssetName != null)
			{
				m_Asset = pBundle.LoadAsset(m_AssetName, m_Type);
			}
		}
	}
}
