using System;
using UnityEngine;

/*
==========================================================================
  FX system - Integer Emulated Floating Point (libraries & functions)
==========================================================================
*/
public class FxMath
{
    //SHIFT controls the amount of bits allocated for pre- and post- decimal data
    public const int SHIFT = 12;  // Q19.12 number system

    // limit min and max so we can be sure a single multilcation will never overflow
    public const int Two = (1 << (SHIFT + 1));
    /// <summary>
    /// One is 4096, so 1.5 is stored as 6144 and the smallest step is 1/4096.
    /// </summary>
    public const int One = (1 << SHIFT);
    public const int Half = (One >> 1);
    public const int Quarter = (One >> 2);
    public const int Eighth = (One >> 3);
    public const int Zero = 0;

    /// <summary>
    /// The fixed-point limits keep one whole unit (4096) clear of the int limits.
    /// </summary>
    public const int MaxValueFx = 0x7fffffff - 4096;
    public const float MaxValueFloat = 524287.0f; //2147479551 is the max integer, we want the next lowest perfect POW2, 31 POW2
    public const int MinValueFx = unchecked( (int)0x80000000 ) + 4096;
    public const float MinValueFloat = -524287.0f;

    public const int RadToDeg = 234683; // Degrees per radian (360 / (2*PI))
    public const int PI = 12868; // PI
    public const int PI_Half = 6434; // PI / 2
    public const int PI_2 = 25736; // 2 * PI
    private const int PI_OneDotHalf = 19302; // 1.5 * PI

    static int[] SIN_TABLE = { 
    0, 71, 142, 214, 285, 357, 428, 499, 570, 641, 
    711, 781, 851, 921, 990, 1060, 1128, 1197, 
    1265, 1333, 1400, 1468, 1534, 1600, 1665, 
    1730, 1795, 1859, 1922, 1985, 2048, 2109, 
    2170, 2230, 2290, 2349, 2407, 2464, 2521, 
    2577, 2632, 2686, 2740, 2793, 2845, 2896, 
    2946, 2995, 3043, 3091, 3137, 3183, 3227, 
    3271, 3313, 3355, 3395, 3434, 3473, 3510, 
    3547, 3582, 3616, 3649, 3681, 3712, 3741, 
    3770, 3797, 3823, 3849, 3872, 3895, 3917, 
    3937, 3956, 3974, 3991, 4006, 4020, 4033, 
    4045, 4056, 4065, 4073, 4080, 4086, 4090, 
    4093, 4095, 4096, };

    // ************************  Convert Functions ************************

    /// <summary>
    /// Convert fixed point value to float
    /// </summary>
    static public float ToFloat( int fx )
    {
        return ( ( ( float ) fx ) / FxMath.One );
    }

    /// <summary>
    /// Convert fixed point value to integer
    /// </summary>
    static public int ToInt( int fx )
    {
        // The arithmetic shift floors toward negative infinity: -2048 (-0.5) gives -1, not 0.
        return fx >> SHIFT;
    }

    /// <summary>
    /// Convert floating point value to fixed
    /// </summary>
    static public int ToFixed( float fl )
    {
        // Rounds to the nearest 1/4096; only floats within MinValueFloat..MaxValueFloat fit the
        // int cast.
        return ( int )Math.Round( fl * FxMath.One );
    }

    /// <summary>
    /// Convert an angle in degrees to an angle in radians.
    /// </summary>
    /// <param name="degreesFx">Angle in degrees as a fixed point value.</param>
    /// <returns></returns>
    static public int DegToRadians( int degreesFx )
    {
        // The division truncates: 180 degrees (737280) gives 12867, one below PI.
        return FxMath.Div( degreesFx, FxMath.RadToDeg );
    }

    /// <summary>
    /// Convert an angle in radians to an angle in degrees.
    /// </summary>
    /// <param name="radiansFx">Angle in radians as a fixed point value.</param>
    /// <returns></returns>
    static public int RadToDegrees( int radiansFx )
    {
        return FxMath.Mul( radiansFx, FxMath.RadToDeg );
    }

    /// <summary>
    /// Convert real number into his styled counterpart.
    /// </summary>
    static public int FromParts( int PreDecimal, int PostDecimal )
    {
        // PostDecimal counts thousandths and is always added: FromParts(1, 500) is 4096 + 2048 =
        // 6144 (1.5), while FromParts(-1, 500) gives -0.5.
        int fx = FxMath.ToFixed( PreDecimal );
        if ( PostDecimal != 0 ) {
            fx += FxMath.ToFixed( PostDecimal ) / 1000;
        }
        return fx;
    }

    // **********************  Oerators ****************************

    // For Multplication & Division by a power of two and integer data types, 
    // we can use the shhift operators, "<<" and ">>", as the implied division 
    // by a power of two of the denominator.  A "shiftValue" of 8 implies the 
    // usage a power of two equal to 2^8.  To get integer values, we simply 
    // shift left the appropiate integer power to account for the fixed point 
    // conversion.

    /// <summary>
    /// Multiply two fixed point values
    /// </summary>
    static public int Mul( int a, int b )
    {
        // The 64-bit product is shifted back before the int cast: Mul(6144, 8192) is 1.5 * 2 =
        // 12288 (3.0).
        return ( int )( ( ( long )a * ( long )b ) >> SHIFT );
    }

    /// <summary>
    /// Divides two fixed point values.  YOu could use the ">>" SHIFT optimization 
    /// if your divsor was a power of two and not integer, as the function does
    /// some other rounding.  
    /// </summary>
    static public int Div( int a, int divisor )
    {
        // Shifting a in a long first keeps the 12 fraction bits: Div(4096, 8192) is 2048 (0.5). A
        // zero divisor throws DivideByZeroException.
        return ( int )( ( ( long )a << SHIFT ) / divisor );
    }

    // *************************  Functions  ***********************

    /// <summary>
    /// Square Root
    /// Reference: http://ilab.usc.edu/wiki/index.php/Fast_Square_Root
    /// </summary>
    static public int Sqrt( int a, int numberOfIterations )
    {
        if ( a < 0 ) {
            throw new ArithmeticException( "Input Error - less than zero" );
        }
        if ( a == 0 ) {
            return 0;
        }
        // Newton iteration starting from the average of a and 1.0, each step averaging the guess
        // with a / guess. Sqrt(16384) (4.0) starts at 10240, then 8396, 8194, 8191, reaching 8192.
        int now = ( a + One ) >> 1;

        for ( int i = 0; i < numberOfIterations; i++ ) {
            now = ( now + Div( a, now ) ) >> 1;
        }

        if ( a < 0 ) {
            throw new ArithmeticException( "Overflow" );
        }
        return now;
    }

    static public int Sqrt( int a )
    {
        byte iterations = 8;

        // Larger inputs start further from the root, so more iterations are used above 100.0 and
        // above 1000.0 in fixed point.
        if ( a > 0x64000 ) // 409600
            iterations = 12;
        if ( a > 0x3E8000 ) // 4096000
            iterations = 16;

        return Sqrt( a, iterations );
    }

    //Limited to 4 decimal places
    static public int Sin( int i )
    {

        int j = 0;

        // make sure i is bewteen 0 - PI2
        while ( i < 0 ) {
            i += PI_2;
        }
        if ( i > PI_2 ) {
            i = i % PI_2; //Modulus
        }

        // takes care of 0, PI/2, PI, 1.5PI and 2PI
        int n = FxMath.Mul( FxMath.Mul( i, 10 ), 23468 );

        if ( i == 0 || i == PI_Half || i == PI || i == PI_OneDotHalf || i == PI_2 ) {
            j = 0;
        } else {
            j = ( FxMath.Mul( FxMath.Mul( i, 100 ), 23468 ) - n * 10 );
        }

        if ( n <= 90 ) {
            return sin_lookup( n, j );
        } else if ( n <= 180 ) {
            return sin_lookup( 180 - n, j );
        } else if ( n <= 270 ) {
            return -sin_lookup( n - 180, j );
        } else {
            return -sin_lookup( 360 - n, j );
        }
    }

    /// <summary>
    /// SIN_TABLE holds one entry per whole degree, 0 to 90. j is tenths of a degree past i; only
    /// 1..9 interpolate, and i &lt; 90 keeps i + 1 in bounds.
    /// </summary>
    static private int sin_lookup( int i, int j )
    {
        if ( j > 0 && j < 10 && i < 90 ) {
            return SIN_TABLE[ i ] + FxMath.Mul( FxMath.Div( SIN_TABLE[ i + 1 ] - SIN_TABLE[ i ], 10 ), j );
        }
        return SIN_TABLE[ i ];
    }

    //Limited to 4 decimal places
    static public int Cos( int i )
    {
        // Cosine by a quarter-turn phase shift of the sine.
        return FxMath.Sin( i + FxMath.PI_Half );
    }

    //Limited to 4 decimal places
    [System.Obsolete( "This is WIP" )]
    static public int Tan( int i )
    {

        int c = FxMath.Cos( i ); // Cossine of i
        // A zero cosine returns MinValueFx instead of dividing by zero.
        if ( c == 0 ) {
            return FxMath.MinValueFx;
        }
        return FxMath.Div( FxMath.Sin( i ), c ); // sine / cos = tan
    }

    /// <summary>
    /// Produces the arc-sine of a (1 - &gt;= F &lt;= 1).
    /// Return (0 - &gt;= F &lt;= pi).
    /// 
    /// Accurate to 1e-7f
    /// </summary>
    static public int Asin( int F )
    {
        // Negative inputs are mirrored, Asin(-x) = -Asin(x), so results span -PI_Half..PI_Half.
        bool isNeg = ( F < 0 );

        //Make value positive
        F = Mathf.Abs( F );

        // Limit Fx to -1 - 1
        if ( F > FxMath.One ) {
            throw new System.ArithmeticException( "Bad Asin Input:" + FxMath.ToFloat( F ) );
        }

        // Horner evaluation: every step shifts back by SHIFT before the next multiply by F,
        // keeping intermediates within int.
        int p = 35 * F; // 0.008736
        p = ( ( p - 599880 ) >> FxMath.SHIFT ) * F;
        p = ( ( p + 1420468 ) >> FxMath.SHIFT ) * F;
        p = ( ( p - 3592413 ) >> FxMath.SHIFT ) * F;
        p = ( p + 26353447 ) >> FxMath.SHIFT;

        // At F = One, Sqrt(0) is 0 and the result is exactly PI_Half.
        int result = FxMath.PI_Half - FxMath.Mul( Sqrt( FxMath.One - F ), p );

        return ( isNeg ) ? -result : result;
    }

    static public int Atan( int F )
    {
        // Past one, F * F overflows for large F, so atan(x) = +-PI/2 - atan(1/x) is used there.
        if ( F > FxMath.One || F < -FxMath.One ) {
            return ( F > 0 ? FxMath.PI_Half : -FxMath.PI_Half ) - Atan( FxMath.Div( FxMath.One, F ) );
        }
        // Uses atan(x) = asin(x / sqrt(1 + x*x)), which keeps the Asin argument near -One..One.
        return Asin( FxMath.Div( F, Sqrt( FxMath.One + FxMath.Mul( F, F ) ) ) ); // * This usefull formula ATan(x) = ASin(x/sqyrt(1+x*x))
    }

    static public int Atan2( int F1, int F2 )
    {

        // Both zero returns 0 instead of an undefined angle.
        if ( F2 == 0 && F1 == 0 ) {
            return 0;
        }

        int result = FxMath.Div( F1, F2 );
        int q = 0;

        // F1 is y and F2 is x. The right half-plane uses Atan directly, the left half works from
        // PI by the sign of y, and x = 0 gives plus or minus PI_Half.
        if ( F2 > 0 ) {
            q = Atan( result );
        } else if ( F2 < 0 ) {

            if ( F1 >= 0 ) {
                q = FxMath.PI - Atan( Mathf.Abs( result ) );
            } else {
                q = -( FxMath.PI - Atan( Mathf.Abs( result ) ) );
            }
        } else {
            q = ( F1 >= 0 ) ? FxMath.PI_Half : -FxMath.PI_Half;
        }

        return q;
    }
}
