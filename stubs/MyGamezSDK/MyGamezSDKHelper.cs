// Stands in for the MyGamez (China operators) SDK: the device has no special mobile operator.
public class MyGamezSDKHelper
{
    private static MyGamezSDKHelper s_Instance;

    public static MyGamezSDKHelper Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MyGamezSDKHelper();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Empty when no operator was detected.
    /// </summary>
    public string GetOperator()
    {
        return string.Empty;
    }
}
