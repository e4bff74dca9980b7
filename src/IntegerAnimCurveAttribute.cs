using UnityEngine;

/// <summary>
/// Inspector drawing of an integer curve: its colour and the time and value ranges shown.
/// </summary>
public class IntegerAnimCurveAttribute : PropertyAttribute
{
	public Color color = Color.green;

	public Rect ranges;

	public IntegerAnimCurveAttribute(float r, float g, float b)
	{
		color = new Color(r, g, b);
	}

	public IntegerAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
	{
		ranges = Rect.MinMaxRect(rangeTimeMin, rangeValueMin, rangeTimeMax, rangeValueMax);
	}

	public IntegerAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
		: this(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
	{
		color = new Color(r, g, b);
	}
}
