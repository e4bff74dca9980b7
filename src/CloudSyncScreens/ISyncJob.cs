namespace CloudSyncScreens
{
    /// <summary>
    /// A step of cloud synchronisation run by the synchronising screen: Start once, then Update
    /// each frame until it returns false.
    /// </summary>
    public interface ISyncJob
    {
        void Start();

        bool Update();
    }
}
