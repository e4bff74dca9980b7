// The race scene's crafting and tokens.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildCrafting(GameController pGame, UI pUI)
    {
        Load(Root<MiderelCraftingManager>(), "Crafting/MiderelCraftingManager");
        Load(Root<Tokens.TokenMgr>(), "Crafting/TokenMgr");
    }
}
