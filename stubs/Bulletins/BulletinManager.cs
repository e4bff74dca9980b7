// Stands in for the bulletin (news) service: records requests; no bulletin ever arrives.
using UnityEngine;

public class BulletinManager : MonoBehaviour
{
    private static BulletinManager s_Instance;

    public int BulletinRequests { get; private set; }

    public static BulletinManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<BulletinManager>();
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("BulletinManager").AddComponent<BulletinManager>();
                }
            }
            return s_Instance;
        }
    }

    public void RequestBulletins()
    {
        BulletinRequests++;
    }
}
