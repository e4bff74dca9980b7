/*
 * Adds a dropped tile's craftable and full quantity to the ingredient slot it landed on; a drop on
 * a tile with index -1 is ignored.
 */
using System;

using UnityEngine;

using BrivaRo.Crafting;

public class DragAndDropCraftingDisplay : CraftingDisplayBase
{
	public void DropTile(CraftableTileBase lTile, CraftableTileBase lDroppedOn)
	{
		int getTileIndex = GetIngredientTileIndex(lDroppedOn);
		if (getTileIndex != -1)
		{
			AddIngredient(lTile.Craftable.Type, lTile.Craftable.Quantity, getTileIndex);
		}
	}
}
