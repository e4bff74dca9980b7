/// <summary>
/// Pickup types. PickupManager keeps one bit and one delegate slot per value, so every value stays
/// below 24. The upgradeable pickups run from Miderel up to MAX.
/// </summary>
public enum ePickups
{
    None = 0,
    Coin,
    CointRing,
    LetterPickup,
    HuntToken,
    Boost,
    BoostStart,
    BoostScore,
    Miderel,
    Magnet,
    DoubleJump,
    Trollcopter,
    Invincibility,
    ScoreMultiplier,
    CoinMultiplier,
    CoinBag,
    CoinJump,
    MAX,
}
