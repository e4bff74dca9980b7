using System;
using UnityEngine;

namespace ResourceMan
{
	/// <summary>
	/// Marks a string field as a ResMan asset path: the folder it lives in, its extension, and the
	/// themes it is looked up in or kept out of (inspector pickers use these).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ResManAssetAttribute : PropertyAttribute
	{
		public readonly string folder;
		public readonly string extension;
		public readonly string nameContains;
		public readonly string[] themes;
		public readonly string[] excludeThemes;

		public ResManAssetAttribute(string pFolder, string pExtension = null, string pNameContains = null, string[] pThemes = null, string[] pExcludeThemes = null)
		{
			folder = pFolder;
			extension = pExtension;
			nameContains = pNameContains;
			themes = pThemes;
			excludeThemes = pExcludeThemes;
		}
	}
}
