/*
 * Wraps a double so amounts can exceed int while still reading like numbers. The implicit
 * conversions let ints and doubles be assigned and mixed in, and each operator works on Value and
 * converts the double result back. Only + and * are provided for arithmetic. Equals and
 * GetHashCode follow Value, which is the same test == uses, so equal amounts hash alike.
 */
using System;

/// <summary>
/// A number for amounts that grow far past int.
/// </summary>
[Serializable]
public struct BigNum
{
    public double Value;

    public BigNum(double value)
    {
        Value = value;
    }

    public static implicit operator BigNum(double value) { return new BigNum(value); }
    public static implicit operator BigNum(int value) { return new BigNum(value); }

    public static BigNum operator *(BigNum a, BigNum b) { return a.Value * b.Value; }
    public static BigNum operator +(BigNum a, BigNum b) { return a.Value + b.Value; }
    public static bool operator ==(BigNum a, BigNum b) { return a.Value == b.Value; }
    public static bool operator !=(BigNum a, BigNum b) { return a.Value != b.Value; }
    public static bool operator <(BigNum a, BigNum b) { return a.Value < b.Value; }
    public static bool operator >(BigNum a, BigNum b) { return a.Value > b.Value; }
    public static bool operator <=(BigNum a, BigNum b) { return a.Value <= b.Value; }
    public static bool operator >=(BigNum a, BigNum b) { return a.Value >= b.Value; }

    /// <summary>
    /// Math.Round sends halves to the nearest even value: 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public BigNum Round() { return Math.Round(Value); }
    public BigNum Floor() { return Math.Floor(Value); }
    public static BigNum Max(BigNum a, BigNum b) { return Math.Max(a.Value, b.Value); }
    public static BigNum Min(BigNum a, BigNum b) { return Math.Min(a.Value, b.Value); }

    public override bool Equals(object obj) { return obj is BigNum && ((BigNum)obj).Value == Value; }
    public override int GetHashCode() { return Value.GetHashCode(); }
}
