namespace MysteryBox
{
    /// <summary>
    /// Default is first, so it is the zero value a field of this type starts with.
    /// </summary>
    public enum EMysteryBoxStyle
    {
        Default,
        Boss
    }
}
