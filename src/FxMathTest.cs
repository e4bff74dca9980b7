/*
 * An editor-runnable harness for FxMath. Setting execute makes the next Update run a batch of
 * randomized tests. Each test converts float inputs to fixed point and calls an FxMath function.
 * It converts the result back to float and compares it with the UnityEngine float equivalent. Per
 * test it counts samples whose absolute error exceeds that test's epsilon, then logs the failure
 * rate and the average, minimum, maximum and total error.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class FxMathTest : MonoBehaviour {

  /// <summary>
  /// One call draws one sample and reports its name, expected float, allowed error and FxMath
  /// result through the out parameters.
  /// </summary>
  public delegate void TestAction( out string testName, out float target, out float epsilon, out float result );
  public struct TestInstance {
    public TestAction action;
    public int cycles;
  }

  /// <summary>
  /// Set from the inspector. Update clears it before running, so each set produces exactly one
  /// batch.
  /// </summary>
  public bool execute = false;
  // Use this for initialization
  void Start() {
  }
  void TestFloatConversion( out string testName, out float target, out float epsilon, out float result ) {
    testName = "FloatConversion";
    // Spans the whole range the fixed-point constants allow, checking ToFixed and ToFloat
    // round-tripping.
    float f = UnityEngine.Random.Range( FxMath.MinValueFloat, FxMath.MaxValueFloat );
    target = f;
    result = FxMath.ToFloat( FxMath.ToFixed( f ) );
    // Slightly below one fixed-point step, which is 1/4096 ≈ 0.000244.
    epsilon = 0.0002f;
  }

  /// <summary>
  /// The min and max tests use a fixed input, so they are registered with one cycle each.
  /// </summary>
  void TestFloatMinValue( out string testName, out float target, out float epsilon, out float result ) {
    testName = "MinValueFloat";
    float f = FxMath.MinValueFloat;
    target = f;
    result = FxMath.ToFloat( FxMath.ToFixed( f ) );
    epsilon = 0.0002f;
  }

  void TestFloatMaxValue( out string testName, out float target, out float epsilon, out float result ) {
    testName = "MaxValueFloat";
    float f = FxMath.MaxValueFloat;
    target = f;
    result = FxMath.ToFloat( FxMath.ToFixed( f ) );
    epsilon = 0.0002f;
  }

  void TestDiv( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Div";

    float f1 = UnityEngine.Random.Range( FxMath.MinValueFloat, FxMath.MaxValueFloat );
    float f2 = UnityEngine.Random.Range( FxMath.MinValueFloat, FxMath.MaxValueFloat );
    // When f2 is close to zero the quotient can exceed the representable range. Update clamps
    // target before comparing.
    target = f1 / f2;
    result = FxMath.ToFloat( FxMath.Div( FxMath.ToFixed( f1 ), FxMath.ToFixed( f2 ) ) );
    epsilon = 0.2f;
  }

  void TestMul( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Mul";

    // sqrt(524286) ≈ 724.08, so the product of two factors in ±maxVal stays within MaxValueFloat.
    float maxVal = Mathf.Sqrt( FxMath.MaxValueFloat - 1.0f );
    float f1 = UnityEngine.Random.Range( -maxVal, maxVal );
    float f2 = UnityEngine.Random.Range( -maxVal, maxVal );
    target = f1 * f2;
    result = FxMath.ToFloat( FxMath.Mul( FxMath.ToFixed( f1 ), FxMath.ToFixed( f2 ) ) );
    epsilon = 0.2f;
  }

  void TestSqrt( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Sqrt";

    // Only non-negative inputs, since FxMath.Sqrt throws on negatives.
    float f1 = UnityEngine.Random.Range( 0.0f, FxMath.MaxValueFloat );
    target = Mathf.Sqrt( f1 );
    result = FxMath.ToFloat( FxMath.Sqrt( FxMath.ToFixed( f1 ) ) );
    epsilon = 0.02f;
  }

  void TestSin( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Sin";

    // ±3π covers both negative angles and angles beyond 2π, exercising the wrap-around in
    // FxMath.Sin.
    float f1 = UnityEngine.Random.Range( -3.0f * Mathf.PI, 3.0f * Mathf.PI );
    target = Mathf.Sin( f1 );
    result = FxMath.ToFloat( FxMath.Sin( FxMath.ToFixed( f1 ) ) );
    epsilon = 0.15f;
  }

  void TestCos( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Cos";

    float f1 = UnityEngine.Random.Range( -3.0f * Mathf.PI, 3.0f * Mathf.PI );
    target = Mathf.Cos( f1 );
    result = FxMath.ToFloat( FxMath.Cos( FxMath.ToFixed( f1 ) ) );
    epsilon = 0.15f;
  }

  void TestAsin( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Asin";

    // Kept to [-1, 1] because FxMath.Asin throws for magnitudes above One.
    float f1 = UnityEngine.Random.Range( -1.0f, 1.0f );
    target = Mathf.Asin( f1 );
    result = FxMath.ToFloat( FxMath.Asin( FxMath.ToFixed( f1 ) ) );
    epsilon = 0.1f;
  }

  void TestAtan( out string testName, out float target, out float epsilon, out float result ) {
    testName = "Atan";

    // Inputs within ±1 stay on Atan's direct path; ToFixed(1.0) equals One, which is not greater
    // than One.
    float f1 = UnityEngine.Random.Range( -1.0f, 1.0f );
    target = Mathf.Atan( f1 );
    result = FxMath.ToFloat( FxMath.Atan( FxMath.ToFixed( f1 ) ) );
    epsilon = 0.1f;
  }

  void TestAtan2( out string testName, out float target, out float epsilon, out float result ) {

    testName = "Atan2";

    float f1 = UnityEngine.Random.Range( FxMath.MinValueFloat, FxMath.MaxValueFloat );
    float f2 = UnityEngine.Random.Range( FxMath.MinValueFloat, FxMath.MaxValueFloat );
    // Both calls take (f2, f1) in the same order, so the comparison is like for like.
    target = Mathf.Atan2( f2, f1 );
    result = FxMath.ToFloat( FxMath.Atan2( FxMath.ToFixed( f2 ), FxMath.ToFixed( f1 ) ) );
    epsilon = 0.1f;
  }

  // Update is called once per frame
  void Update() {
    if ( execute ) {
      execute = false;

      System.Collections.Generic.List<TestInstance> tests = new System.Collections.Generic.List<TestInstance>();
      tests.Add( new TestInstance() { action = new TestAction( this.TestFloatConversion ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestFloatMinValue ), cycles = 1 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestFloatMaxValue ), cycles = 1 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestMul ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestDiv ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestSqrt ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestSin ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestCos ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestAsin ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestAtan ), cycles = 1000 } );
      tests.Add( new TestInstance() { action = new TestAction( this.TestAtan2 ), cycles = 1000 } );

      for( int j = 0; j < tests.Count; ++j ) {
        int cycles = 0;
        int failCount = 0;
        float totalError = 0.0f;
        // Extreme starting values let the first sample set both the minimum and the maximum.
        float minError = float.MaxValue;
        float maxError = float.MinValue;
        float target;
        float epsilon;
        float result;
        float error;

        // Needed because a test with zero cycles never assigns testName, yet it is still logged.
        string testName = "none";

        // The post-increment runs the body exactly tests[j].cycles times; for cycles = 1 the check
        // is 0 < 1, then 1 < 1.
        while( cycles++ < tests[j].cycles ) {
          tests[j].action( out testName, out target, out epsilon, out result );
          // The target is clamped into the fixed-point range so out-of-range expectations are
          // measured against the nearest representable value.
          target = Mathf.Clamp( target, FxMath.MinValueFloat, FxMath.MaxValueFloat );
          error = Mathf.Abs( result - target );
          if( error > epsilon ) {
            failCount++;
          }
          totalError += error;
          minError = Mathf.Min( minError, error );
          maxError = Mathf.Max( maxError, error );
        }
        // Average error in the log is totalError divided by the cycle count.
        LogTestResult( testName, failCount, tests[j].cycles, totalError, minError, maxError );
      }
    }
  }

  void LogTestFail( string testName, int testCycles, int testCount, float error ) {
    Debug.Log( "Test '" + testName + "' " + testCount + "/" + testCycles + " failed by: " + error );
  }

  void LogTestResult( string testName, int failCount, int testCycles, float totalError, float minError, float maxError ) {
    Debug.Log( (failCount==0?"Passed":"FAILED") + " Test '" + testName+ "'  Failure rate: " + failCount + "/" + testCycles + " average error: " + totalError/testCycles + " minError: " + minError + " maxError: " + maxError + " errorRange: " + (maxError - minError) + " total error: " + totalError );
  }

}
