namespace FFCloudUser
{
    /// <summary>
    /// A setting key allowed in the cloud document, with the type its value must have.
    /// </summary>
    public class CloudPref
    {
        public string m_Key;
        public System.Type m_DataType;
    }
}
