/*
 * Serializable foreground and background colour pairs for a header and two row styles.
 */
using UnityEngine;

[System.Serializable]
public class ColourData
{
    public Color FgColor;
    public Color BgColor;
}

[System.Serializable]
public class ColourDataRank
{
    public ColourData Header;
    public ColourData RowColour1;
    public ColourData RowColour2;
}
