using System;

namespace BrivaRo.FFBundleManager
{
	/// <summary>
	/// A queued load of one bundle; the manager runs it in its queue's turn and then calls back.
	/// </summary>
	public class AssetBundleLoadOperation
	{
		public string bundleName { get; private set; }
		public int queue { get; private set; }

		private bool m_Done;
		private Action<AssetBundleLoadedArgs> m_OnLoaded;

		public AssetBundleLoadOperation(string pBundleName, int pQueue, Action<AssetBundleLoadedArgs> pOnLoaded)
		{
			bundleName = pBundleName;
			queue = pQueue;
			m_OnLoaded = pOnLoaded;
		}

		public bool IsDone()
		{
			return m_Done;
		}

		public float Progress()
		{
			return m_Done ? 1.0f : 0.0f;
		}

		internal void Complete(LoadedAssetBundle pBundle)
		{
			if (pBundle != null)
			{
				OnBundleLoaded(pBundle);
			}
			m_Done = true;
			if (m_OnLoaded != null)
			{
				m_OnLoaded(new AssetBundleLoadedArgs(this, pBundle, bundleName));
			}
		}

		protected virtual void OnBundleLoaded(LoadedAssetBundle pBundle)
		{
		}
	}
}
