/*
 * Adds one unit of its configured craftable to the crafting inventory when collected, after the
 * base pickup handling runs. Validation throws if no craftable is set.
 */
using UnityEngine;

public class CraftingMineralPickup : PickupBase
{
	public BrivaRo.Crafting.Craftable m_CraftableType;

	public override void RunValidation()
	{
		base.RunValidation();
		if (this.m_CraftableType == null)
		{
			throw new ValidationException("Expected craftableType to be set", base.gameObject, null);
		}
	}

	public override void OnPickup()
	{
		base.OnPickup();
		MiderelCraftingManager.Instance.AddCraftableInventory(m_CraftableType, 1);
	}
}
