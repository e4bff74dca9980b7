using UnityEngine;

/// <summary>
/// The in-run panel of the friend being chased: their picture and how far ahead they still are.
/// </summary>
public class FriendChaserController : MonoBehaviour
{
    public UITexture texture;

    [SerializeField]
    private UILabel m_DifferenceLabel;

    private int m_FriendScore;

    public void Init(int pFriendScore, int pScore)
    {
        m_FriendScore = pFriendScore;
        SetProgress(pScore);
    }

    public void SetProgress(int pScore)
    {
        if (m_DifferenceLabel != null)
        {
            m_DifferenceLabel.text = Mathf.Max(0, m_FriendScore - pScore).ToString();
        }
    }
}
