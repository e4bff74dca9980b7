using System;

namespace ResourceMan
{
	/// <summary>
	/// An ordered list of theme names: a later theme overrides an earlier one when an asset is looked
	/// up. Contexts holding the same names in the same order are equal, so a context can key a dictionary.
	/// </summary>
	[Serializable]
	public class Context
	{
		public string[] themes = new string[0];

		public Context()
		{
		}

		public Context(params string[] pThemes)
		{
			themes = pThemes;
		}

		public int count
		{
			get { return themes.Length; }
		}

		public string this[int pIndex]
		{
			get { return themes[pIndex]; }
		}

		public override bool Equals(object pOther)
		{
			Context lOther = pOther as Context;
			if (lOther == null || lOther.count != count)
			{
				return false;
			}
			for (int i = 0; i < count; ++i)
			{
				if (lOther.themes[i] != themes[i])
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int lHash = 17;
			for (int i = 0; i < count; ++i)
			{
				lHash = lHash * 31 + (themes[i] == null ? 0 : themes[i].GetHashCode());
			}
			return lHash;
		}

		public override string ToString()
		{
			return "[" + string.Join(", ", themes) + "]";
		}
	}
}
