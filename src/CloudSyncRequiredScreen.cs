/*
 * Blocking sync-required screen: the back button is ignored, and dismissing it starts a cloud sync
 * with a job that applies the downloaded user data.
 */
using UnityEngine;

public class CloudSyncRequiredScreen : UISingletonScreen<CloudSyncRequiredScreen>
{
    protected override string m_ScreenName
    {
        get
        {
            return "CloudSyncRequired";
        }
    }

    protected override void BackButton()
    {
        MoonBug.Log("Ignore back button in " + ScreenName, false);
    }

    public void DismissedCallback()
    {
        SingletonMonoBehaviour<GameController>.Instance.StartCloudSync(new CloudSyncScreens.SyncApplyDownloadedDataState());
    }
}
