/// Represents a progress value evaluation between [0,1].
public class Motion
{
	/// <summary>
	/// Protected so the linear base is only built through subclasses.
	/// </summary>
	protected Motion() {}

	/// Gets the progress corresponding to the t value in the given animation curve.
	virtual public float Get(float t)
	{
		// t is clamped to [0,1], so progress never leaves that range.
		if      (t > 1f)  t = 1f;
		else if (t < 0f) t = 0f;
		return t;
	}

	/// Gets the velocity corresponding to the t value in the given animation curve.
	virtual public float GetVelocity(float t)
	{
		return 1f;
	}
}
