/*
 * Tutorial popup for one token type. InitialiseWithTokenType sets the type, ShowMenu fills the
 * token and source sprites and picks a message by the token's source, and HideMenu clears the type
 * so each showing needs it set again.
 */
using Tokens;
using UnityEngine;

public class TokenTutorial : UIScreen {
  [SerializeField]
  private UISprite m_TokenSprite = null;
  [SerializeField]
  private UISprite m_TokenSourceSprite = null;
  [SerializeField]
  private UILabel m_Message = null;

  TokenType m_TokenType = null;

  protected override string m_ScreenName { get { return name; } }

  public void InitialiseWithTokenType(TokenType lType) {
    m_TokenType = lType;
  }

  public override void ShowMenu() {
    // Without a prior InitialiseWithTokenType a random token type is used and an error logged.
    if (m_TokenType == null) {
      m_TokenType = SingletonMonoBehaviour<TokenMgr>.Instance.GetRandomTokenType();
      Debug.LogError("Token type wasn't setup, showing with random token type: "+m_TokenType.name, gameObject);
    }
    SingletonMonoBehaviour<UI>.Instance.SetSprite(m_TokenSprite, m_TokenType.GetTokenSpriteName());
    SingletonMonoBehaviour<UI>.Instance.SetSprite(m_TokenSourceSprite, m_TokenType.SourceSprite);

    switch (m_TokenType.TokenSource) {
      case eTokenSource.MysteryBox:
        m_Message.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TutorialToken_MysteryBox);
        break;
      case eTokenSource.Crafting:
        m_Message.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TutorialToken_Crafting);
        break;
      // Sources other than mystery box and crafting log an error and reuse the crafting message.
      default:
        Debug.LogError("Unimplemented type: "+m_TokenType.TokenSource);
        m_Message.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TutorialToken_Crafting);
        break;
    }

    base.ShowMenu();
  }

  public override void HideMenu() {
    m_TokenType = null;
    base.HideMenu();
  }
}
