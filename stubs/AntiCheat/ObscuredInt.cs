// Stand-in for Anti-Cheat Toolkit's ObscuredInt: an int that the library hides in memory; here the value is kept as it is.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private int m_Value;

		private ObscuredInt(int pValue)
		{
			m_Value = pValue;
		}

		public static implicit operator ObscuredInt(int pValue)
		{
			return new ObscuredInt(pValue);
		}

		public static implicit operator int(ObscuredInt pValue)
		{
			return pValue.m_Value;
		}

		public static ObscuredInt operator ++(ObscuredInt pValue)
		{
			return new ObscuredInt(pValue.m_Value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt pValue)
		{
			return new ObscuredInt(pValue.m_Value - 1);
		}

		public bool Equals(ObscuredInt pOther)
		{
			return m_Value == pOther.m_Value;
		}

		public override bool Equals(object pOther)
		{
			return pOther is ObscuredInt && Equals((ObscuredInt)pOther);
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}
}
