/*
 * Shows one theme in one of several layouts, each a child object with its own title, banner,
 * mineral and coloured sprites. Each Initialise method first calls SetActiveLayout, which enables
 * only the chosen layout and stores it in m_ActiveLayout. It then fills that layout's widgets and
 * tints its sprites, either from the theme's popup data or from the fixed not-downloaded colours.
 */
using EvneDor.Store.Core;
using System;
using UnityEngine;

/// <summary>
/// Gradient and tint triple applied to tiles of themes that are not downloaded.
/// </summary>
[Serializable]
public class ThemeBannerColours {
  public Color gradientTop;
  public Color gradientBottom;
  public Color tint;
}

public class ThemeSelectTile : MonoBehaviour {
  [SerializeField]
  ThemeSelectTileLayout m_LayoutSelected = null;
  [SerializeField]
  ThemeSelectTileLayout m_LayoutAvailable = null;
  [SerializeField]
  ThemeSelectTileLayout m_LayoutAvailableDiscounted = null;
  [SerializeField]
  ThemeSelectTileLayout m_LayoutDownload = null;
  [SerializeField]
  ThemeSelectTileLayout m_LayoutRandom = null;

  [SerializeField]
  ThemeBannerColours m_UnDownloadedColours = null;

  ThemeSelectTileLayout m_ActiveLayout;

  /// <summary>
  /// Used both for the current theme and during loading; lLoadingSpinner true shows the spinner and
  /// hides the tick, false does the reverse.
  /// </summary>
  public void InitialiseSelected(string lLabel, Texture2D lBanner, Texture2D lMineral, ThemeNamePopupData lThemeData, bool lLoadingSpinner) {
    SetActiveLayout(m_LayoutSelected);

    m_ActiveLayout.m_Title.text = lLabel;
    m_ActiveLayout.m_TextureIcon.mainTexture = lBanner;

    m_ActiveLayout.m_LoadingRoot.gameObject.SetActive(lLoadingSpinner);
    m_ActiveLayout.m_TickRoot.gameObject.SetActive(!lLoadingSpinner);

    m_ActiveLayout.m_Mineral.mainTexture = lMineral;

    SetBackgroundColor(lThemeData);
  }

  // Show tile that can be instantly selected and shown
  public void InitialiseAvailable(string lLabel, Texture2D lBanner, Texture2D lMineral, ThemeNamePopupData lThemeData, StoreItem lPurchaseItem, Action lOnSelectPressed) {
    // The discounted layout needs a non-null item that reports a discount; a null item falls back
    // to the plain layout.
    if (lPurchaseItem != null && lPurchaseItem.IsDiscounted) {
      SetActiveLayout(m_LayoutAvailableDiscounted);
    } else {
      SetActiveLayout(m_LayoutAvailable);
    }

    m_ActiveLayout.m_Title.text = lLabel;
    m_ActiveLayout.m_TextureIcon.mainTexture = lBanner;
    if (lOnSelectPressed != null) {
      m_ActiveLayout.m_Button.onClick.Add(new EventDelegate(new EventDelegate.Callback(lOnSelectPressed)));
    }

    m_ActiveLayout.m_Mineral.mainTexture = lMineral;

    SetBackgroundColor(lThemeData);

    m_ActiveLayout.m_PriceLabel.SetFromItem(lPurchaseItem);
  }

  // Show tile that needs to be downloaded before it can be shown.
  public void InitialiseDownload(string lLabel, Texture2D lBanner, Texture2D lMineral, ThemeNamePopupData lThemeData, Action lOnSelectPressed) {
    SetActiveLayout(m_LayoutDownload);

    m_ActiveLayout.m_Title.text = lLabel;
    m_ActiveLayout.m_TextureIcon.mainTexture = lBanner;
    m_ActiveLayout.m_Mineral.mainTexture = lMineral;

    // The download layout's button is optional; without one the callback is not attached.
    if (m_ActiveLayout.m_Button) {
      m_ActiveLayout.m_Button.onClick.Add(new EventDelegate(new EventDelegate.Callback(lOnSelectPressed)));
    }

    SetBackgroundColor(m_UnDownloadedColours.gradientTop, m_UnDownloadedColours.gradientBottom, m_UnDownloadedColours.tint);
  }

  /// <summary>
  /// Must run before any field of m_ActiveLayout is written, since every setter writes into
  /// whichever layout is stored here.
  /// </summary>
  void SetActiveLayout(ThemeSelectTileLayout lLayout) {
    m_ActiveLayout = lLayout;
    m_LayoutSelected.gameObject.SetActive(m_ActiveLayout == m_LayoutSelected);
    m_LayoutAvailable.gameObject.SetActive(m_ActiveLayout == m_LayoutAvailable);
    m_LayoutAvailableDiscounted.gameObject.SetActive(m_ActiveLayout == m_LayoutAvailableDiscounted);
    m_LayoutDownload.gameObject.SetActive(m_ActiveLayout == m_LayoutDownload);
    m_LayoutRandom.gameObject.SetActive(m_ActiveLayout == m_LayoutRandom);
  }

  private void SetBackgroundColor(ThemeNamePopupData lThemeData)
  {
    SetBackgroundColor(lThemeData.gradientTop, lThemeData.gradientBottom, lThemeData.tint);
  }

  private void SetBackgroundColor(Color gradientTop, Color gradientBottom, Color tint)
  {
    // Every sprite in the layout gets the gradient enabled with both end colours, and the tint as
    // its base colour.
    for (int i = 0; i < m_ActiveLayout.m_ColouredSprites.Length; i++) {
      UISprite lSprite = m_ActiveLayout.m_ColouredSprites[i];
      lSprite.gradientTop = gradientTop;
      lSprite.gradientBottom = gradientBottom;
      lSprite.applyGradient = true;
      lSprite.color = tint;
    }
  }
}
