using Tokens;
using UnityEngine;

/// <summary>
/// Shows a token type's icon and how many of its tokens are owned against the unlock cost.
/// </summary>
public class TokenProgressTile : MonoBehaviour
{
    [SerializeField]
    private UISprite m_TokenSprite;
    [SerializeField]
    private UILabel m_ProgressLabel;
    [SerializeField]
    private UISlider m_ProgressBar;

    public void Initialise(TokenType pTokenType)
    {
        int lCost;
        SingletonMonoBehaviour<TokenMgr>.Instance.TryGetTokenCost(pTokenType, out lCost);
        int lOwned = Mathf.Min(SingletonMonoBehaviour<TokenMgr>.Instance.GetOwnedTokens(pTokenType), lCost);

        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_TokenSprite, pTokenType.GetTokenSpriteName());
        m_ProgressLabel.text = string.Format("{0}/{1}", lOwned, lCost);
        m_ProgressBar.value = lCost > 0 ? (float)lOwned / lCost : 1f;
    }
}
