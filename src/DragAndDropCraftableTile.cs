/*
 * Drag-and-drop tile for crafting inventory: a drag starts only if the inner tile's craftable has
 * a quantity above zero or m_AllowDragIfZero is set. A drop onto another craftable tile is passed
 * to the DragAndDropCraftingDisplay found in the scene.
 */
using UnityEngine;

using BrivaRo.Crafting;

public class DragAndDropCraftableTile : UIDragDropItem
{
	[SerializeField]
	protected bool m_AllowDragIfZero;

	public CraftableTileBase Tile
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		// Inactive children are included in the search.
		Tile = GetComponentInChildren<CraftableTileBase>(true);
	}

	public virtual bool IsDraggingEnabled()
	{
		return Tile.Craftable != null && (Tile.Craftable.Quantity > 0 || m_AllowDragIfZero);
	}
	
	public override void StartDragging()
	{
		if (IsDraggingEnabled())
		{
			base.StartDragging();
		}
	}

	protected override void OnDragDropStart()
	{
		base.OnDragDropStart();
		Tile.UpdateCount(1);
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		base.OnDragDropRelease(surface);
		if (surface != null)
		{
			CraftableTileBase onTileBaseDisplay = surface.GetComponent<CraftableTileBase>();
			if (onTileBaseDisplay != null && Tile != null)
			{
				// The display is found by a scene search on each drop; drops where none exists are
				// ignored.
				var targetDisplay = FindObjectOfType<DragAndDropCraftingDisplay>();
				if (targetDisplay != null)
				{
					targetDisplay.DropTile(Tile, onTileBaseDisplay);
				}
			}
		}
	}
}
