namespace FFCloudUser
{
    /// <summary>
    /// What the cloud synchronisation waits for before it can go on.
    /// </summary>
    public enum eCloudActionRequired
    {
        NoneRequired,
        RequiresDataUpload,
        RequiresDataAccept,
        RequiresDataConflictResolution,
        RequiresSyncStatusMessaging,
        UpdateRequired
    }
}
