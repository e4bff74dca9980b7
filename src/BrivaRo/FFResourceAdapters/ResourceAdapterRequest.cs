namespace BrivaRo.FFResourceAdapters
{
	/// <summary>
	/// A request whose asset was loaded when it was made.
	/// </summary>
	public class ResourceAdapterRequest : IResourceAdapterRequest
	{
		private readonly UnityEngine.Object m_Asset;

		public ResourceAdapterRequest(UnityEngine.Object pAsset)
		{
			m_Asset = pAsset;
		}

		public bool IsDone()
		{
			return true;
		}

		public UnityEngine.Object Asset
		{
			get { return m_Asset; }
		}
	}
}
