/*
 * Holds one tile layout's optional quantity label and icon sprite.
 */
using UnityEngine;

public class CraftingHudTileLayout : MonoBehaviour
{
    public UILabel m_Quantity;
    public UISprite m_Sprite;
}
