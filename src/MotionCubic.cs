public class MotionCubic : Motion
{
	private float a, b, c;

	/// <summary>
	/// Cubic with p(0)=0, p(1)=1, p'(0)=v and p'(1)=0; e.g. v=0 gives 3t²−2t³.
	/// </summary>
	public MotionCubic(float initialNormalizedVelocity)
	{
		a = -2f + initialNormalizedVelocity;
		b =  3f - 2f*initialNormalizedVelocity;
		c = initialNormalizedVelocity;
	}

	/// Gets the progress corresponding to the t value in the given animation curve.
	override public float Get(float t)
	{
		if      (t > 1f) t = 1f;
		else if (t < 0f) t = 0f;
		float tt  = t*t;
		float ttt = tt*t;
		return a*ttt + b*tt + c*t;
	}

	/// Gets the velocity corresponding to the t value in the given animation curve.
	override public float GetVelocity(float t)
	{
		if      (t > 1f) t = 1f;
		else if (t < 0f) t = 0f;
		return 3f*a*t*t + 2f*b*t + c;
	}
}
