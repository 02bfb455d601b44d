/*
 * A fixed-point type whose value is an int count of hundredths, so addition and subtraction are
 * exact integer steps. Only conversions, products and quotients need rounding, and Round does that
 * in decimal. Values come in through New or the implicit conversions from int, float and double,
 * and leave through Float, Double, Int or ToString. Equality, ordering and hashing all compare the
 * raw Value.
 */
using System.Globalization;

namespace Content.Velrivo.Maths.FixedPoint;

/// <summary>
/// A number with exactly two decimal places, held as a whole count of hundredths so sums never drift.
/// Conversions and products round to the nearest hundredth, halves away from zero.
/// </summary>
[Serializable]
public readonly struct FixedPoint2 : IEquatable<FixedPoint2>, IComparable<FixedPoint2>
{
    /// <summary>
    /// Hundredths per whole unit, so New(3) stores 300.
    /// </summary>
    private const int ShiftConstant = 100;

    /// <summary>The value in hundredths.</summary>
    public readonly int Value;

    public static readonly FixedPoint2 Zero = new(0);
    public static readonly FixedPoint2 MaxValue = new(int.MaxValue);

    private FixedPoint2(int value)
    {
        Value = value;
    }

    /// <summary>Decimal arithmetic, so 1.005 is the half it reads as and not the binary value just below it.</summary>
    private static int Round(decimal value) => (int) Math.Round(value, MidpointRounding.AwayFromZero);

    public static FixedPoint2 New(int value) => new(value * ShiftConstant);

    /// <summary>
    /// The float-to-decimal cast keeps at most seven significant digits, so 1.005f becomes 1.005,
    /// which times 100 is 100.5 and rounds to 101. NaN or infinity cannot become a decimal and
    /// throw OverflowException.
    /// </summary>
    public static FixedPoint2 New(float value) => new(Round((decimal) value * ShiftConstant));

    public static FixedPoint2 New(double value) => new(Round((decimal) value * ShiftConstant));

    public static FixedPoint2 New(string value) => new(Round(decimal.Parse(value, CultureInfo.InvariantCulture) * ShiftConstant));

    public float Float() => (float) Value / ShiftConstant;

    public double Double() => (double) Value / ShiftConstant;

    /// <summary>The whole part, dropping the hundredths.</summary>
    public int Int() => Value / ShiftConstant;

    /// <summary>
    /// On a tie, a is returned.
    /// </summary>
    public static FixedPoint2 Min(FixedPoint2 a, FixedPoint2 b) => a.Value <= b.Value ? a : b;

    public static implicit operator FixedPoint2(int value) => New(value);
    public static implicit operator FixedPoint2(float value) => New(value);
    public static implicit operator FixedPoint2(double value) => New(value);
    public static explicit operator float(FixedPoint2 value) => value.Float();
    public static explicit operator double(FixedPoint2 value) => value.Double();
    /// <summary>
    /// Goes through Int, which truncates toward zero: a Value of -150 becomes -1, not -2.
    /// </summary>
    public static explicit operator int(FixedPoint2 value) => value.Int();

    public static FixedPoint2 operator +(FixedPoint2 a, FixedPoint2 b) => new(a.Value + b.Value);
    public static FixedPoint2 operator -(FixedPoint2 a, FixedPoint2 b) => new(a.Value - b.Value);
    public static FixedPoint2 operator -(FixedPoint2 a) => new(-a.Value);
    /// <summary>
    /// Both operands carry the factor of 100, so the product is divided by it once. For example,
    /// 1.50 × 2.25 is 150 × 225 / 100 = 337.5, which rounds to 338, giving 3.38.
    /// </summary>
    public static FixedPoint2 operator *(FixedPoint2 a, FixedPoint2 b) => new(Round((decimal) a.Value * b.Value / ShiftConstant));
    /// <summary>
    /// Here b is a plain factor, so no shift is needed: 2.50 × 0.5f is 250 × 0.5 = 125, giving
    /// 1.25.
    /// </summary>
    public static FixedPoint2 operator *(FixedPoint2 a, float b) => new(Round(a.Value * (decimal) b));
    /// <summary>
    /// Exact, with no rounding step.
    /// </summary>
    public static FixedPoint2 operator *(FixedPoint2 a, int b) => new(a.Value * b);
    /// <summary>
    /// The dividend is scaled up by 100 so the quotient stays in hundredths: 1.00 / 3.00 is 100 ×
    /// 100 / 300 = 33.33, which rounds to 33, giving 0.33. A zero divisor throws
    /// DivideByZeroException from the decimal division, here and in the two overloads below.
    /// </summary>
    public static FixedPoint2 operator /(FixedPoint2 a, FixedPoint2 b) => new(Round((decimal) a.Value * ShiftConstant / b.Value));
    public static FixedPoint2 operator /(FixedPoint2 a, float b) => new(Round(a.Value / (decimal) b));
    public static FixedPoint2 operator /(FixedPoint2 a, int b) => new(Round((decimal) a.Value / b));

    public static bool operator ==(FixedPoint2 a, FixedPoint2 b) => a.Value == b.Value;
    public static bool operator !=(FixedPoint2 a, FixedPoint2 b) => a.Value != b.Value;
    public static bool operator <(FixedPoint2 a, FixedPoint2 b) => a.Value < b.Value;
    public static bool operator >(FixedPoint2 a, FixedPoint2 b) => a.Value > b.Value;
    public static bool operator <=(FixedPoint2 a, FixedPoint2 b) => a.Value <= b.Value;
    public static bool operator >=(FixedPoint2 a, FixedPoint2 b) => a.Value >= b.Value;

    public bool Equals(FixedPoint2 other) => Value == other.Value;
    public override bool Equals(object? obj) => obj is FixedPoint2 other && Equals(other);
    /// <summary>
    /// Equal values always share a hash, since the hash is the raw Value.
    /// </summary>
    public override int GetHashCode() => Value;
    public int CompareTo(FixedPoint2 other) => Value.CompareTo(other.Value);

    /// <summary>
    /// Trailing zeros are dropped and the separator is always a dot: 2.50 prints as 2.5 and 3.00 as
    /// 3.
    /// </summary>
    public override string ToString() => Double().ToString("0.##", CultureInfo.InvariantCulture);
}
