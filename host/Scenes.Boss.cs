// The race scene's boss and the theme change in a run.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildBoss(GameController pGame, UI pUI)
    {
        Load(Root<Scylla>(), "Track/ScyllaTracks");
    }
}
