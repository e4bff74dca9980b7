/// <summary>
/// Where and when a cached static data document came from; stored beside the document as JSON.
/// </summary>
[System.Serializable]
public class CacheMetaData
{
    public long Timestamp;
    public string VariationName;
    public string ServerType;
    public long StaticDataVersion;
}
