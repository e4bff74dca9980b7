using System.Collections.Generic;
using UnityEngine;

/// <summary> Manages speed over time curves for endless track. Uses Animation curves to evaluate speed at specified time. </summary>
[ExecuteInEditMode]
public class SpeedTimeCurve : MonoBehaviour
{
	[SerializeField, Tooltip("X axis = Time, Y axis = Speed")]
	private AnimationCurve _timeSpeedCurve;
	[SerializeField] 
	private float _speedRampDuration = 180;


   
	/// <summary> Min/Max speed of character controller in the scene </summary>
	public float speedMin { get { return StaticTrackServiceProvider.Get().playerController.MinVelocity; } }
	public float speedMax { get { return StaticTrackServiceProvider.Get().playerController.MaxVelocity; } }
	
	public float speedRampDuration { get { return _speedRampDuration; } private set { _speedRampDuration = value; } }
	
	public AnimationCurve timeSpeedCurve { get { return _timeSpeedCurve; } private set { _timeSpeedCurve = value; } }
		
	public float EvaluateSpeed(float pTime)
	{
		// Time is normalised by the ramp duration, e.g. 90 s of 180 evaluates the curve at 0.5 and
		// lerps between min and max speed.
		return Mathf.Lerp (speedMin, speedMax, timeSpeedCurve.Evaluate (pTime / speedRampDuration));
	}
	
	/// <returns> Animation curve dictating speed over a unit of distance </returns>
	public AnimationCurve CreateSpeedDistanceCurve( int pSamples )
	{
		// Maps the unit time curve to real seconds and speeds, giving speed against distance
		// covered.
		return CreateCurveOfArea ( timeSpeedCurve, 0, 1, pSamples,  pXOffset:0, pYOffset:speedMin, pXScale:speedRampDuration, pYScale:speedMax - speedMin );
	}
	
	public static AnimationCurve CreateCurveOfArea ( AnimationCurve pCurve, float pXStart, float pXLength, int pSamples, float pXOffset = 0, float pYOffset = 0, float pXScale = 1, float pYScale = 1 )
	{
		List<Vector2> points = new List<Vector2> ();
		float areaSoFar = 0;
		
		// Trapezoid integration: each sample adds the mean of its two end speeds times the scaled
		// step width; x of each point is the running distance, y the mid speed.
		for ( int i = 1; i <= pSamples; i++ )
		{
			float xStep1 = pXStart + ( i - 1 ) * pXLength / pSamples;
			float xStep2 = pXStart + i * pXLength / pSamples;

			float y1 = pCurve.Evaluate ( xStep1 );
			float y2 = pCurve.Evaluate ( xStep2 );

			xStep1 = ( xStep1 * pXScale ) + pXOffset;
			xStep2 = ( xStep2 * pXScale ) + pXOffset;
			y1 = ( y1 * pYScale ) + pYOffset;
			y2 = ( y2 * pYScale ) + pYOffset;

			// With speeds 10 and 20 over a 2 s step this adds 30.
			areaSoFar += (y2 + y1) * (pXScale * pXLength / pSamples) * 0.5f;
			points.Add( new Vector2( areaSoFar, Mathf.Lerp( y2, y1, 0.5f ) ) );
		}//for
		
		// Needs pSamples of at least 1; at 0 the curve is empty.
		Keyframe[] keyframes = new Keyframe[pSamples];
		for (int i = 0; i < pSamples; i++)
		{
			float inTangent, outTangent;
			if (i == 0)
			{
				inTangent = 0;
			}
			else
			{
				// dx is each step's area, so a zero speed step gives dx 0 and an infinite tangent.
				float dx = points[i].x - points[i - 1].x;
				float dy = points[i].y - points[i - 1].y;
				inTangent = dy / dx;//difference
			}
			if (i == pSamples - 1)
			{
				outTangent = 0;
			}
			else
			{
				float dx = points[i + 1].x - points[i].x;
				float dy = points[i + 1].y - points[i].y;
				outTangent = dy / dx;//difference
			}
			keyframes[i] = new Keyframe( points[i].x, points[i].y, inTangent, outTangent );
		}//for
		
		AnimationCurve curveOut = new AnimationCurve(keyframes);
		// The tangents just computed are replaced here by Unity's smoothing.
		curveOut.SmoothAllTangents();
		return curveOut;
	}
	


	/// <summary>
	/// Steps forward pTimeStep at a time, summing trapezoid distance until pDistance is reached.
	/// </summary>
	public float FindTimeDeltaForDistance ( float pTimeStart, float pDistance, float pTimeStep = 0.5f )
	{
		//assume start
		float t = pTimeStart / speedRampDuration;
		float easing = timeSpeedCurve.Evaluate ( t );
		float area = 0;
		
		float timeDelta = 0;
		float spd = Mathf.Lerp( speedMin, speedMax, easing );
		
		// Only true when pDistance is zero or negative, returning 0.
		if ( area >= pDistance )
			return timeDelta;
		// Better than a while (true) with breakout
		while( pTimeStart + timeDelta <= speedRampDuration )
		{
			//sample current next
			timeDelta += pTimeStep;
			
			float rampTime = pTimeStart + timeDelta;
			float endSpd;
			{
				t = rampTime / speedRampDuration;
				easing = timeSpeedCurve.Evaluate ( t );
				endSpd = Mathf.Lerp( speedMin, speedMax, easing );
			}
			
			area += (spd + endSpd) * pTimeStep * 0.5f;
			
			if ( area >= pDistance )
			{
				return timeDelta;
			}//if
			spd = endSpd;
		
		}//while loop max samples support
		
		
		// When the distance is not reached before the ramp ends, the remaining distance is
		// covered at the last sampled speed and added to the elapsed delta.
		return timeDelta + ( pDistance - area ) / spd;
	}


}
