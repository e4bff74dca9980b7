/*
 * Resolves a track layer's visualisation by theme identifier through the game controller's active
 * theme package.
 */
using UnityEngine;

public class GameTrackLayer : TrackLayer {
    protected override ResourceMan.Context FindTrackLayerVisualisation(string lVisualisationThemeIdentifier)
    {
        return StaticTrackServiceProvider.Get().gameController.GetActiveThemePackage().FindTrackLayerVisualisation(lVisualisationThemeIdentifier);
    }
}
