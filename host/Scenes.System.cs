// The race scene's system parts: stats, toasts, cloud save, notifications, social, settings and language.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildSystem(GameController pGame, UI pUI)
    {
        Root<ToastManager>();
        Toaster lToaster = Child<Toaster>(Child<UIPanel>(pUI.transform, true, "ToastMessage").transform, true);
        Part<TweenScale>(lToaster.transform, "Tween").transform.SetAsFirstSibling();
        Root<StatsController>();
        Root<MiderelNotificationMgr>();
        Root<MiderelFacebookMgr>();
        Root<MiderelAdverts>();
        Root<UIConnectivityBridge>();
    }
}
