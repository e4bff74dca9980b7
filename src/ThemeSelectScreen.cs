/*
 * Lists every sub-theme of the active theme package as a tile, downloaded ones first, and offers
 * to download the rest. ShowMenu_InvokeNextFrame triggers RebuildMenu, which builds descriptors,
 * splits them by availability and calls AddThemeTile for each; picking an available tile hands off
 * to ThemeLoadingScreen. Banner textures loaded for tiles are kept in m_LoadedTextures and
 * unloaded in HideMenu.
 */
using EvneDor.Store.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ThemeSelectScreen : UISingletonScreen<ThemeSelectScreen> {
  [Header("StoreItems")]
  [SerializeField]
  string m_StoreFrontName = "Themes";
  [SerializeField]
  string m_StoreItemName = "ChangeThemeGeneric";
  [SerializeField]
  string m_StoreItemNamePromo = "ChangeThemePromo";

  [SerializeField]
  GameObject m_DownloadAllRoot = null;
  [SerializeField]
  UILabel m_DownloadAllLabel = null;

  [SerializeField]
  UITable m_Table = null;

  [SerializeField]
  ThemeSelectTile m_ThemeSelectTilePrefab = null;

  [SerializeField]
  Texture2D m_RandomThemeBanner = null;

#pragma warning disable 414
  [SerializeField]
  [Tooltip("Test if the store item cannot be found. eg if the incorrect cache is loaded.")]
  bool m_Debug_TestNoStoreItem = false;
#pragma warning restore 414

  List<EndlessThemeDescriptor> m_DownloadedThemes;
  List<EndlessThemeDescriptor> m_UnDownloadedThemes;

  protected override string m_ScreenName { get { return name; } }

  private List<Texture2D> m_LoadedTextures = new List<Texture2D>();


  public override void ShowMenu() {
    // The open metric is logged only when the screen is not already in the stack, so returning to
    // it is not counted again.
    if (!IsScreenInStack(this)) {
      MetricsManager.LogEvent("Theme Select Menu Opened", false, true);
    }
    base.ShowMenu();
  }

  public override void ShowMenu_InvokeNextFrame() {
    base.ShowMenu_InvokeNextFrame();
    RebuildMenu();
  }

  void RebuildMenu() {
    Generic.DestroyChildren(m_Table.gameObject);

    // build a list of the themes that are available
    EndlessThemePackage lEndlessThemePackage = SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage;

    // Add all possible themes
    List<EndlessThemeDescriptor> lPossibleThemes = new List<EndlessThemeDescriptor>();
    // One descriptor per theme and sub-theme index pair: three themes with 2, 1 and 4 sub-themes
    // give seven descriptors.
    for (int t = 0; t < lEndlessThemePackage.themes.Length; t++) {
      for (int st = 0; st < lEndlessThemePackage.themes[t].subThemes.Length; st++) {
        lPossibleThemes.Add(EndlessThemeDescriptor.CreateTheme(t, st, false));
      }
    }

    // Split theme descriptors in downloaded and non-downloaded
    m_DownloadedThemes = lPossibleThemes.Where(lThemeDesc => SingletonMonoBehaviour<ThemeManager>.Instance.IsThemeDescriptorAvailable(lThemeDesc)).ToList();
    m_UnDownloadedThemes = lPossibleThemes.Where(lThemeDesc => !SingletonMonoBehaviour<ThemeManager>.Instance.IsThemeDescriptorAvailable(lThemeDesc)).ToList();

    // Add theme descriptors to the table display
    List<EndlessThemeDescriptor> lCombinedThemes = m_DownloadedThemes.Union(m_UnDownloadedThemes).ToList();
    for (int t = 0; t < lCombinedThemes.Count; t++) {
      AddThemeTile(lCombinedThemes[t]);
    }

    // Activate the download-all button if there are non-downloaded themes
    m_DownloadAllRoot.gameObject.SetActive(m_UnDownloadedThemes.Count > 0);
    // Exactly one missing world uses the singular text; any other count is formatted in, so 3
    // fills the placeholder with 3. With zero the root is hidden anyway.
    if (m_UnDownloadedThemes.Count == 1) {
      m_DownloadAllLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Download1World);
    } else {
      m_DownloadAllLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.DownloadXWorlds), m_UnDownloadedThemes.Count);
    }

    m_Table.Reposition();
    m_Table.GetComponent<FFGrid>().ResetPosition();
  }

  private void AddThemeTile(EndlessThemeDescriptor lEndlessDescriptor) {
    var lEndlessPackage = SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage;

    EndlessSubTheme lSubTheme = lEndlessDescriptor.GetSubTheme(lEndlessPackage);

    string lLabel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lSubTheme.localisedNameId);
    Texture2D lBanner = ResourceMan.ResMan.Instance.LoadObjectWithContext<Texture2D>(lSubTheme.themeContext, lSubTheme.themeNamePopupData.bannerImagePath);
    // Only non-null banners are tracked for unloading; a missing one just logs and the tile gets a
    // null texture.
    if (lBanner != null) {
      m_LoadedTextures.Add(lBanner);
    } else {
      Debug.LogError(string.Format("Expected to find theme banner texture @ {0} with Theme Context: {1}", lSubTheme.themeNamePopupData.bannerImagePath, lSubTheme.themeContext));
    }

    ThemeSelectTile lNewTile = Instantiate(m_ThemeSelectTilePrefab).GetComponent<ThemeSelectTile>();
    lNewTile.name = lLabel;
    Generic.ObjectAttach(lNewTile.transform, m_Table.transform);

    EndlessThemeDescriptor lCurrentTheme;
    EndlessState.TryGetSavedTheme(lEndlessPackage, out lCurrentTheme);

    // Assumes the sub-theme lists at least one mineral.
    Texture2D lMineral = MiderelCraftingManager.Instance.LoadIngredientTexture(lSubTheme.minerals[0]);
    // Three tile states: the saved current theme is shown selected without a spinner, other
    // downloaded themes can be bought and switched to, and the rest get the download layout.
    if (lEndlessDescriptor.IsEqualTo(lCurrentTheme)) {
      lNewTile.InitialiseSelected(lLabel, lBanner, lMineral, lSubTheme.themeNamePopupData, false);
    } else if (SingletonMonoBehaviour<ThemeManager>.Instance.IsThemeDescriptorAvailable(lEndlessDescriptor)) {
      StoreItem lItem = null;
      // Sub-themes flagged for a discounted change use the promo store item; the item may be null,
      // which the tile shows as non-discounted.
      if (lSubTheme.discountedThemeChange) {
        lItem = GetStoreItem(m_StoreFrontName, m_StoreItemNamePromo);
      } else {
        lItem = GetStoreItem(m_StoreFrontName, m_StoreItemName);
      }
      // The lambda captures this call's descriptor and item, so each tile switches to its own
      // theme.
      lNewTile.InitialiseAvailable(lLabel, lBanner, lMineral, lSubTheme.themeNamePopupData, lItem, () => {
        SwitchTheme(lEndlessDescriptor, lItem);
      });
    } else {
      lNewTile.InitialiseDownload(lLabel, lBanner, lMineral, lSubTheme.themeNamePopupData, () => {
        Debug.Log("Download theme:" + lLabel);
      });
    }
  }

  public override void HideMenu() {
    base.HideMenu();
    Generic.DestroyChildren(m_Table.gameObject);
    // Textures are unloaded after the tiles using them are destroyed, and the list is cleared so
    // the next rebuild tracks only its own loads.
    for (int t = 0; t < m_LoadedTextures.Count; t++) {
      Resources.UnloadAsset(m_LoadedTextures[t]);
    }
    m_LoadedTextures.Clear();
  }

  private EndlessThemePackage EndlessThemePackage {
    get {
      return SingletonMonoBehaviour<GameController>.Instance.GetActiveThemePackage().endlessThemePackage;
    }
  }

  StoreItem GetStoreItem(string lStoreFrontName, string lStoreItemName) {
    StoreItem lItem = null;

    // Returns null when either the store front or the item is missing, logging an error in that
    // case.
    StoreFront lFront = StoreManager.Instance.GetStoreFront(lStoreFrontName);
    if (lFront != null) {
      lItem = StoreManager.Instance.GetStoreItem(lStoreItemName, lFront);
    }

    if (lItem == null) {
      MoonBug.LogError(string.Format("Expected to find store item for theme changing: StoreItem:{0} StoreFront:{1}", lStoreItemName, lStoreFrontName), Application.isEditor);
    }

    return lItem;
  }

  void SwitchTheme(EndlessThemeDescriptor lLoadTheme, StoreItem lStoreItem) {
    // HideMenu is passed as completion so this screen closes once the player confirms after
    // loading.
    ThemeLoadingScreen.Instance.Initialise(lLoadTheme, lStoreItem, HideMenu);
    ThemeLoadingScreen.Instance.ShowMenu();
  }

  public void DownloadAllCallback() {
    // Rebuilding on completion moves newly downloaded themes into the available part of the list.
    Action lOnComplete = () => { RebuildMenu(); };
    StartCoroutine(new DownloadThemesOperation(true, lOnComplete));
  }
}
