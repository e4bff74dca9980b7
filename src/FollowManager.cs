using UnityEngine;

/// <summary>
/// Keeps a follower (the boss on her broom) on the track's centre line a given distance ahead of the
/// runner, at the runner's floor height plus its own offset.
/// </summary>
public class FollowManager : SingletonMonoBehaviour<FollowManager>
{
    [SerializeField]
    private float m_Height = 1.5f;

    public void UpdateDistance(float pDistance, Transform pFollower)
    {
        MiderelController lMiderel = SingletonMonoBehaviour<MiderelController>.Instance;
        Vector3 lFloor = lMiderel.FloorPosition;
        pFollower.position = new Vector3(lFloor.x - lMiderel.InterpolatedLanePosition.x, lFloor.y + m_Height, lFloor.z + pDistance);
    }
}
