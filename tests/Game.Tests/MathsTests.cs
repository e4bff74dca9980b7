/*
 * Checks the fixed-point maths, the stepped integer curve and the exact-name enum parser that the
 * game's code builds on. The self-test runs as a scene component for one frame and is judged only
 * by the lines it logs. The other tests call the static helpers directly and pin exact values.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// FxMathTest's self-test, and the helpers' values that their callers rely on.
/// </summary>
public class MathsTests : StartTest
{
    [Fact]
    public void FxMathSelfTestPasses()
    {
        // Adding the component and setting execute only arms it. The single Step lets its update
        // run the checks, and the last assertion expects execute to read false once they have run.
        FxMathTest lTest = new GameObject("FxMathTest").AddComponent<FxMathTest>();
        lTest.execute = true;
        m_Commands.Step(1);
        string lLog = m_Out.ToString();
        // The pass condition is exactly eleven "Passed Test" lines and no FAILED line. The whole
        // log is passed as the message, so a failure shows what ran.
        Assert.True(11 == System.Text.RegularExpressions.Regex.Matches(lLog, "Passed Test").Count, lLog);
        Assert.DoesNotContain("FAILED", lLog);
        Assert.False(lTest.execute);
    }

    [Fact]
    public void FixedPointConversionsRoundAndFloor()
    {
        // One unit is 1/4096, so 1.5 × 4096 = 6144. Half a unit plus a little, 1/8192 + 0.00001,
        // gives 1, which shows that conversion rounds rather than truncates. -2048 is -0.5, and
        // ToInt gives -1, so it floors toward negative infinity.
        Assert.Equal(6144, FxMath.ToFixed(1.5f));
        Assert.Equal(1, FxMath.ToFixed(1f / 8192f + 0.00001f));
        Assert.Equal(-1, FxMath.ToInt(-2048));
        // FromParts takes a whole part and thousandths: 1 and 500 give 4096 + 2048 = 6144. With -1
        // the fraction is still added, -4096 + 2048, so the result is -0.5 and not -1.5.
        Assert.Equal(6144, FxMath.FromParts(1, 500));
        Assert.Equal(-0.5f, FxMath.ToFloat(FxMath.FromParts(-1, 500)));
        // 12867 / 4096 is about 3.1414, which is π in this format. Atan of a large value
        // approaches π/2. Atan2 with a large negative first argument and a small positive second
        // approaches -π/2.
        Assert.Equal(12867, FxMath.DegToRadians(FxMath.ToFixed(180f)));
        Assert.InRange(FxMath.ToFloat(FxMath.Atan(FxMath.ToFixed(1000f))), 1.56f, 1.58f);
        Assert.InRange(FxMath.ToFloat(FxMath.Atan2(FxMath.ToFixed(-5000f), FxMath.ToFixed(2f))), -1.58f, -1.56f);
    }

    [Fact]
    public void IntegerCurveStepsAndReplacesKeys()
    {
        // The keys are given out of time order. Times before the first key take its value, and
        // between keys the earlier key's value holds with no blending, so time 3 gives 10. An
        // empty curve gives 0.
        IntegerAnimCurve lCurve = new IntegerAnimCurve(new IntegerKeyframe(5, 20), new IntegerKeyframe(0, 10));
        Assert.Equal(0, new IntegerAnimCurve().Evaluate(3));
        Assert.Equal(10, lCurve.Evaluate(-4));
        Assert.Equal(10, lCurve.Evaluate(3));
        Assert.Equal(20, lCurve.Evaluate(5));
        Assert.Equal(20, lCurve.Evaluate(70));
        // AddKey at an existing time replaces that key: it returns the key's index, 1, and
        // keyCount stays 2.
        Assert.Equal(1, lCurve.AddKey(5, 30));
        Assert.Equal(2, lCurve.keyCount);
        Assert.Equal(30, lCurve.Evaluate(6));
        lCurve.postWrapMode = WrapMode.Loop;
        Assert.Equal(0, lCurve.Evaluate(6));
        // Converting the float curve, the expected results are each the float rounded up: time 0.2
        // becomes 1, value -0.8 becomes 0 and value 3.5 becomes 4.
        IntegerAnimCurve lFromFloats = new IntegerAnimCurve(new AnimationCurve(new Keyframe(0.2f, -0.8f), new Keyframe(2f, 3.5f)));
        Assert.Equal(1, lFromFloats.GetKeyTime(0));
        Assert.Equal(0, lFromFloats.GetKeyValue(0));
        Assert.Equal(4, lFromFloats.GetKeyValue(1));
    }

    [Fact]
    public void EnumTryParseTakesExactNamesOnly()
    {
        // Names match case-sensitively, and a digit string is refused. After a failed parse, null
        // included, the out value is State.Null.
        GameController.State lState;
        Assert.True(EnumExtensions.TryParse("Boss", out lState));
        Assert.Equal(GameController.State.Boss, lState);
        Assert.False(EnumExtensions.TryParse("boss", out lState));
        Assert.False(EnumExtensions.TryParse("6", out lState));
        Assert.False(EnumExtensions.TryParse(null, out lState));
        Assert.Equal(GameController.State.Null, lState);
    }
}
