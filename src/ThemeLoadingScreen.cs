/*
 * Walks the player through a theme change in two stages tracked by m_NeedConfirmation. Initialise
 * resolves the sub-theme and loads its name, banner and first mineral texture, and ShowMenu builds
 * a tile whose button calls OnOkayPressed. While confirmation is needed, that press buys the store
 * item and on success starts a ChangeThemeFrontEndOperation, which Update steps once per frame.
 * Once loading has started, a further press hides the screen and runs the completion callback.
 */
using EvneDor.Store.Core;
using ResourceMan;
using System;
using UnityEngine;

/*
 * Provide feedback when changing to a different theme.
 * Shown when a player purchases or opens a new world.
 */

public class ThemeLoadingScreen : UISingletonScreen<ThemeLoadingScreen> {
  [SerializeField]
  ThemeSelectTile m_ThemeSelectTilePrefab = null;

  [SerializeField]
  Transform m_ThemeTargetTransform = null;

  [SerializeField]
  GameObject m_ContinueButton = null;

  [SerializeField]
  GameObject m_CloseButton = null;

  [SerializeField]
  AudioPoolClip m_LoadingCompleteSfx = null;

  string m_ThemeName;
  Texture2D m_ThemeBanner;
  Texture2D m_MineralTexture;
  ThemeSelectTile m_ActiveThemeSelectTile;
  EndlessThemeDescriptor m_ThemeTarget;
  ChangeThemeFrontEndOperation m_LoadOperation;
  Action m_OnComplete;
  EndlessSubTheme m_SubTheme;
  StoreItem m_StoreItem;
  /// <summary>
  /// True before the purchase: it shows the close button and lets Back work. Set false once loading
  /// starts, which hides close and blocks Back until the next ShowMenu or Initialise.
  /// </summary>
  bool m_NeedConfirmation;

  protected override string m_ScreenName { get { return name; } }

  public void Initialise(EndlessThemeDescriptor lThemeTarget, StoreItem lStoreItem, Action lOnComplete) {
    m_ThemeTarget = lThemeTarget;
    m_StoreItem = lStoreItem;
    m_SubTheme = lThemeTarget.GetSubTheme(SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage);
    m_OnComplete = lOnComplete;

    m_ThemeName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_SubTheme.localisedNameId);
    m_ThemeBanner = ResMan.Instance.LoadObjectWithContext<Texture2D>(m_SubTheme.themeContext, m_SubTheme.themeNamePopupData.bannerImagePath);
    m_MineralTexture = MiderelCraftingManager.Instance.LoadIngredientTexture(m_SubTheme.minerals[0]);

    m_ContinueButton.SetActive(true);
    SetNeedConfirmation(true);
  }

  private void SetNeedConfirmation(bool lConfirmationNeeded) {
    m_CloseButton.SetActive(lConfirmationNeeded);
    m_NeedConfirmation = lConfirmationNeeded;
  }

  public override void ShowMenu() {

    // Any tile from an earlier showing is destroyed before a fresh one is built.
    Generic.DestroyChildren(m_ThemeTargetTransform.transform);

    m_ActiveThemeSelectTile = Instantiate(m_ThemeSelectTilePrefab.gameObject).GetComponent<ThemeSelectTile>();
    m_ActiveThemeSelectTile.InitialiseAvailable(m_ThemeName, m_ThemeBanner, m_MineralTexture, m_SubTheme.themeNamePopupData, m_StoreItem, OnOkayPressed);

    Generic.ObjectAttach(m_ActiveThemeSelectTile.transform, m_ThemeTargetTransform);

    SetNeedConfirmation(true);
    base.ShowMenu();
  }

  public override void HideMenu() {
    base.HideMenu();
    if (m_LoadOperation != null) {
      Debug.LogError("You shouldn't be able to exit this screen while theme loading is in progress!");
    }
  }

  protected override void BackButton() {
    if (m_NeedConfirmation) {
      base.BackButton();
    }
  }

  public void Update() {
    if (m_LoadOperation != null) {
      // The operation is advanced like an enumerator; MoveNext returning false means the load is
      // done, so the tile switches from spinner to tick and continue reappears.
      if (m_LoadOperation.MoveNext() == false) {
        m_LoadOperation = null;

        m_ActiveThemeSelectTile.InitialiseSelected(m_ThemeName, m_ThemeBanner, m_MineralTexture, m_SubTheme.themeNamePopupData, false);
        m_ContinueButton.SetActive(true);
        m_LoadingCompleteSfx.PlayClip();
      }
    }
  }

  void SwitchTheme() {
    m_LoadOperation = new ChangeThemeFrontEndOperation(m_ThemeTarget);
    m_ContinueButton.SetActive(false);
    SetNeedConfirmation(false);
    m_ActiveThemeSelectTile.InitialiseSelected(m_ThemeName, m_ThemeBanner, m_MineralTexture, m_SubTheme.themeNamePopupData, true);
  }

  public void OnOkayPressed() {
    if (m_NeedConfirmation == true) {
      // A failed purchase only logs, leaving the screen in its confirmation state so the press can
      // be retried.
      StoreManager.Instance.Purchase(m_StoreItem,
        (StoreItem lPurchased) => {
          // Transition to level loading
          SwitchTheme();
        },
        (StoreItem lPurchased) => {
          Debug.LogError("Purchase Theme Switch failed");
        }
      );
    } else {
      // Reached only after SwitchTheme cleared m_NeedConfirmation; when opened from the theme
      // select screen, m_OnComplete closes that screen too.
      HideMenu();
      if (m_OnComplete != null) {
        m_OnComplete();
      }
    }
  }
}
