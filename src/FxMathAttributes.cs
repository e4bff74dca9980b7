/*
 * Inspector attributes whose constructors only store settings in fields: FxMathFloat carries none,
 * FxMathRange keeps float bounds, and FxMathAnimCurveAttribute forwards its colour and range
 * arguments to IntegerAnimCurveAttribute.
 */
using UnityEngine;

public class FxMathFloat : PropertyAttribute {
  public FxMathFloat() {
  }
}

public class FxMathRange : PropertyAttribute {
  public float leftValue;
  public float rightValue;
  /// <summary>
  /// The min and max arguments are stored as leftValue and rightValue.
  /// </summary>
  public FxMathRange(float min, float max) {
    leftValue = min;
    rightValue = max;
  }
}

public class FxMathAnimCurveAttribute : IntegerAnimCurveAttribute {

  public FxMathAnimCurveAttribute( float r, float g, float b ) : base( r, g, b ) { }
  public FxMathAnimCurveAttribute( float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax )
    : base( rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax ) { }
  public FxMathAnimCurveAttribute( float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax )
    : base( r, g, b, rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax ) { }
}
