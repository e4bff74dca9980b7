namespace MysteryBox
{
    /// <summary>
    /// Prizes that can be given directly, without drawing from a box.
    /// </summary>
    public enum ePrizeType
    {
        Coin,
        Gem,
        StartBoost,
        ScoreBoost,
        RandomToken
    }
}
