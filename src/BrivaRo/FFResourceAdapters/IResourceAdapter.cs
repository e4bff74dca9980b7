using System;

namespace BrivaRo.FFResourceAdapters
{
	/// <summary>
	/// A source of one theme's files: it lists the files and loads one by its theme-relative path.
	/// </summary>
	public interface IResourceAdapter
	{
		string[] GetFileList();

		IResourceAdapterRequest LoadAssetAsync(string pPath, Type pType);
	}
}
