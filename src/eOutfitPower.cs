/// <summary>
/// Powers an outfit can carry; OutfitPowerManager.m_Icons is indexed in this order.
/// </summary>
public enum eOutfitPower
{
    None = 0,
    MagnetTimer,
    DoubleJumpTimer,
    TrollcopterTimer,
    InvincibilityTimer,
    ScoreMultiplier,
}
