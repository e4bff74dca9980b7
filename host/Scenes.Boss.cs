// The race scene's boss, theme change in a run, death, save me and the end of a run.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildBoss(GameController pGame, UI pUI)
    {
        Load(Root<Scylla>(), "Track/ScyllaTracks");
    }
}
