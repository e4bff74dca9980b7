/*
 * Holds references to a name label, a quantity label and a texture.
 */
using UnityEngine;

public class MineralRevealTile : MonoBehaviour
{
    #region Public Variables

    public UILabel    m_NameLabel;
    public UILabel    m_Quantity;
    public UITexture  m_Texture;


    #endregion
}
