// The race scene's shop: store, app store, sales, mystery boxes and daily rewards.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildStore(GameController pGame, UI pUI)
    {
        Root<BrivaRo.Store.IAPManager>();
        Root<Discounts.DiscountManager>();
        Load(Root<MysteryBox.MysteryBoxManager>(), "Scene/MysteryBoxManager");
    }
}
