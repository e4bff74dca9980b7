// The race scene's front-end screens: outfits, trolleys and boosts, and theme select.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildFront(GameController pGame, UI pUI)
    {
    }
}
