/*
 * Wraps a data object and exposes its one theme context, both as a one-item list and as the result
 * of a "boss" lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossThemePackage {
    private BossThemePackageData data;
    public BossThemePackage(BossThemePackageData pData) {
        data = pData;
    }

    public ResourceMan.Context themeContext { get { return data.themeContext; } }

    public List<ResourceMan.Context> GetAllContexts() {
        return new List<ResourceMan.Context>() { themeContext };
    }
    public ResourceMan.Context FindTrackLayerVisualisation(string pIdentifier) {
        // Matching ignores case, so "Boss" also matches; any other identifier gets null, and a
        // null identifier throws here.
        if (pIdentifier.ToLower() == "boss") return themeContext;

        return null;
    }


}
