/// <summary>
/// Quadratic with p(0)=0, p(1)=1 and p'(0)=v; end velocity is 2−v, e.g. v=0 ends at speed 2.
/// </summary>
public class MotionQuadratic : Motion
{
	private float a, b;

	public MotionQuadratic(float initialNormalizedVelocity)
	{
		b = initialNormalizedVelocity;
		a = 1f - b;
	}

	/// Gets the progress corresponding to the t value in the given animation curve.
	override public float Get(float t)
	{
		if      (t > 1f) t = 1f;
		else if (t < 0f) t = 0f;
		return a*t*t + b*t;
	}

	/// Gets the velocity corresponding to the t value in the given animation curve.
	override public float GetVelocity(float t)
	{
		if      (t > 1f) t = 1f;
		else if (t < 0f) t = 0f;
		return 2f*a*t + b;
	}
}
