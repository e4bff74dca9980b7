/*
 * Widget references for one tile layout variant; the price label is filled by the available
 * layouts and the tick and loading roots by the selected one.
 */
using System;
using UnityEngine;

public class ThemeSelectTileLayout : MonoBehaviour {
  [SerializeField]
  public UILabel m_Title = null;
  [SerializeField]
  public UITexture m_TextureIcon = null;
  [SerializeField]
  public UIButton m_Button = null;
  [SerializeField]
  public UISprite[] m_ColouredSprites = null;

  [SerializeField]
  public UITexture m_Mineral = null;

  [Header("Available/Random Layout")]
  public PriceRewardLabel m_PriceLabel = null;

  [Header("Selected Layout")]
  public GameObject m_TickRoot = null;
  public GameObject m_LoadingRoot = null;
}
