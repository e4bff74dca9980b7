/*
 * Lets a serialized box type and style request random prizes from MysteryBoxManager.
 */
using System;

namespace MysteryBox
{
	// Multiple MysterBoxes can be requested simultaneously
	[Serializable]
	public class MysteryBoxRequest
	{
		public EMysteryBoxType m_Type;
		public EMysteryBoxStyle m_Style;

		public PrizeInstance AddRandomPrize()
		{
			return MysteryBoxManager.Instance.RandomPrize(m_Type, m_Style);
		}
	}
}
