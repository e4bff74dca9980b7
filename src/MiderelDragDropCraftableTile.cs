/*
 * An inventory tile that can be dragged onto the crafting bench, allowed only when both the
 * crafting tutorial and the base class permit it. Starting a drag enlarges the tile, hides its
 * count, plays a sound and raises a static event. Releasing hands the tile to the bench instead of
 * the surface under it. After the tutorial, starting to drag a type with none left opens a popup
 * offering more, while the drag still goes ahead.
 */
using UnityEngine;
using BrivaRo.Crafting.Rewards;

public class MiderelDragDropCraftableTile : DragAndDropCraftableTile
{
    public delegate void TileDragCallback(MiderelCraftableTile lTile);

    /*// EVENTS //*/
    private static event TileDragCallback m_OnTileDragStarted;
    /// <summary>
    /// The custom accessors remove the handler before adding it, so subscribing the same delegate
    /// twice leaves a single entry. The backing event is static and shared by every tile.
    /// </summary>
    public static event TileDragCallback OnTileDragStarted
    {
        add
        {
            m_OnTileDragStarted -= value;
            m_OnTileDragStarted += value;
        }
        remove
        {
            m_OnTileDragStarted -= value;
        }
    }

    /*// PROPERTIES //*/
    // Starting drag
    [SerializeField]
    private AudioPoolClip m_DragStartAudio;

    /*// ACCESSORS //*/
    public override bool IsDraggingEnabled()
    {
        return SingletonMonoBehaviour<CraftingTutorial>.Instance.CanDrag() && base.IsDraggingEnabled();
    }

    /*// METHODS //*/
    protected override void OnDragDropStart()
    {
        // If we have reached this point with dragging disabled then we're misinformed about the state of dragging situation.
        if (!IsDraggingEnabled())
            Debug.LogError("Did not expect drag callback - dragging should be disabled!", gameObject);
        // Offer more of this craftable when the user has none left.
        if( Tile != null && Tile.Craftable != null && Tile.Craftable.Type != null && Tile.Craftable.Quantity == 0 && !m_AllowDragIfZero && SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete   )
        {
            UISingletonScreen<NeedMoreMineralsPopup>.Instance.Initialise((MiderelCraftable)Tile.Craftable.Type, UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.Refresh );
            UISingletonScreen<NeedMoreMineralsPopup>.Instance.ShowMenu();
        }

        // Allow drag to happen as usual
        base.OnDragDropStart();
        // Doubles the tile's local scale while it is being dragged.
        transform.localScale = Vector3.one * 2;
        if (Tile != null)
        {
            Tile.SetCountVisible(false);
            if(m_OnTileDragStarted != null)
            {
                m_OnTileDragStarted(Tile as MiderelCraftableTile);
            }
        }

        m_DragStartAudio.PlayClip(null);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        surface = null; // shadow parameter to avoid base behaviour

        base.OnDragDropRelease(surface);

        // In the tutorial the tile always goes into slot 2 and its inventory tile bounces.
        // Otherwise the bench's raycast decides, and the inventory tile bounces only when the drop
        // is refused.
        if (SingletonMonoBehaviour<CraftingTutorial>.Instance.CanDrag())
        {
            if (!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
            {
                UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.PlaceIngredient(Tile as MiderelCraftableTile, 2);
                var invTile = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.GetTile(Tile.Craftable.Type);
                if(invTile != null)
                {
                    invTile.Bounce(false);
                }
            }
            else if(UISingletonScreen<CraftingPage>.Instance.CraftingDisplay != null)
            {
                bool success = UISingletonScreen<CraftingPage>.Instance.CraftingDisplay.AttemptDrop(Tile as MiderelCraftableTile);
                if(!success)
                {
                    var invTile = UISingletonScreen<CraftingPage>.Instance.InventoryDisplay.GetTile(Tile.Craftable.Type);
                    if (invTile != null)
                    {
                        invTile.Bounce(false);
                    }
                }
            }
        }
    }
}
