/*
 * Shows token unlocks one at a time: later requests queue, and HideMenu shows the next queued name
 * or, once the queue is empty, runs the first caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class TokenUnlock : UISingletonItemScreen<TokenUnlock> {
  public delegate void Callback();

  [Header("- Token Unlock -")]
  public TokenProgressTile m_TokenProgressTile;

  private Callback m_Callback;
  private List<string> m_Unlocks = new List<string>();

  protected override string m_ScreenName { get { return "TokenUnlock"; } }

  public override void ShowMenu() {
    if (string.IsNullOrEmpty(m_ItemName)) {
      m_ItemName = "hugocharacter_knight_outfit";
    }

    Tokens.TokenType lTokenType = SingletonMonoBehaviour<Tokens.TokenMgr>.Instance.GetTokenType(m_ItemName);
    m_TokenProgressTile.Initialise(lTokenType);

    base.ShowMenu();
  }


  public override void HideMenu() {
    base.HideMenu();
    if (m_Unlocks.Count > 0) {
      m_ItemName = m_Unlocks[0];
      m_Unlocks.RemoveAt(0);
      ShowMenu();
    } else {
      m_ItemName = string.Empty;
      // The callback is cleared before it runs, so it fires once and a new unlock started from
      // inside it keeps its own callback.
      Callback lCallback = m_Callback;
      m_Callback = null;
      if (lCallback != null) {
        lCallback();
      }
    }
  }

  public void ShowTokenUnlock(string lItemName, Callback lCallback = null) {
    if (string.IsNullOrEmpty(lItemName) == false) {
      // While one is showing, new names are queued unless already queued and their callbacks
      // dropped; A then B, C, B shows A, B, C and runs only A's callback.
      if (!string.IsNullOrEmpty(m_ItemName)) {
        if (!m_Unlocks.Contains(lItemName)) {
          m_Unlocks.Add(lItemName);
        }
      } else {
        m_ItemName = lItemName;
        m_Callback = lCallback;

        ShowMenu();
      }
    }
  }

  public void CollectCallback() {
    EvneDor.Store.Core.StoreItem lStoreItem = StoreManager.Instance.GetStoreItem(m_ItemName);
    if (lStoreItem != null) {
      SingletonMonoBehaviour<User>.Instance.Purchase(lStoreItem.ItemId);
    }

    MetricsManager.LogEventWithParameters("Tokens", new Dictionary<string, string>() { { m_ItemName, "1" } }, false);

    HideMenu();
  }
}
