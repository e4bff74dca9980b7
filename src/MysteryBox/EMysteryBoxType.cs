namespace MysteryBox
{
    /// <summary>
    /// Box tiers; MysteryBoxManager indexes its tier UI by this value, so the count must match it.
    /// </summary>
    public enum EMysteryBoxType
    {
        Tier0,
        Tier1,
        Tier2,
        Tier3
    }
}
