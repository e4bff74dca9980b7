/*
 * Defines a crafting item asset, made from the editor's asset menu, that adds an optional
 * alternate sprite name and a rarity grade to Craftable.
 */
using UnityEngine;
using BrivaRo.Crafting;

[CreateAssetMenu(menuName = "Crafting/Miderel Craftable")]
public class MiderelCraftable : Craftable
{
    [Tooltip("SpriteName generated as Craftable_X where X will be AlternateSpriteName, or if left blank, X will be the name field")]
    public string AlternateSprite = null;

    public enum Rarity
    {
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary
    }
    public Rarity ItemRarity;
}
