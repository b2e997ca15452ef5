using System;
using System.Globalization;
using System.Numerics;
using Newtonsoft.Json;

[JsonConverter(typeof(BigNumber.Converter))]
public struct BigNumber
{
    private const int DECIMALS = 9;
    /// <summary>
    /// Every stored value is a whole multiple of one billionth.
    /// </summary>
    private static readonly BigInteger SCALE = BigInteger.Pow(10, DECIMALS);

    public static readonly BigNumber ZERO = new BigNumber(0);
    public static readonly BigNumber ONE = new BigNumber(1);

    // value * 10^DECIMALS
    private BigInteger m_value;

    public BigNumber(int value)
    {
        // Example: 5 is stored as 5,000,000,000; int times BigInteger is computed as a BigInteger,
        // so no int overflow occurs.
        m_value = value * SCALE;
    }

    private static BigNumber FromScaled(BigInteger scaledValue)
    {
        BigNumber number = new BigNumber();
        number.m_value = scaledValue;
        return number;
    }

    // a float or double counts as the decimal number it prints as (0.3f is 0.3)
    private static BigNumber FromReal(double value, string text)
    {
        // Checked before parsing because NaN and infinity print as text that Parse cannot read.
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            throw new OverflowException("BigNumber can't hold " + text);
        }

        return Parse(text);
    }

    public static implicit operator BigNumber(int value)
    {
        return new BigNumber(value);
    }

    public static implicit operator BigNumber(long value)
    {
        return FromScaled(value * SCALE);
    }

    public static implicit operator BigNumber(float value)
    {
        return FromReal(value, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static implicit operator BigNumber(double value)
    {
        return FromReal(value, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static BigNumber operator +(BigNumber a, BigNumber b)
    {
        return FromScaled(a.m_value + b.m_value);
    }

    public static BigNumber operator -(BigNumber a, BigNumber b)
    {
        return FromScaled(a.m_value - b.m_value);
    }

    public static BigNumber operator -(BigNumber a)
    {
        return FromScaled(-a.m_value);
    }

    public static BigNumber operator *(BigNumber a, BigNumber b)
    {
        // Dividing once by SCALE restores the scale, and BigInteger division truncates toward
        // zero. Example: 1.5 × 2.5 is 1.5e9 × 2.5e9 = 3.75e18, and / 1e9 gives 3.75e9, that is
        // 3.75.
        return FromScaled(a.m_value * b.m_value / SCALE);
    }

    // x/0 is zero: less than half a gold makes zero coins, and CurrencyManager's share of each goes on to drop none
    public static BigNumber operator /(BigNumber a, BigNumber b)
    {
        if (b.m_value.IsZero)
        {
            return ZERO;
        }

        // The dividend is scaled up first so the quotient keeps nine decimals. Example: 1/3 gives
        // 1e18 / 3e9 = 333,333,333, that is 0.333333333, truncated.
        return FromScaled(a.m_value * SCALE / b.m_value);
    }

    public static bool operator ==(BigNumber a, BigNumber b)
    {
        return a.m_value == b.m_value;
    }

    public static bool operator !=(BigNumber a, BigNumber b)
    {
        return a.m_value != b.m_value;
    }

    public static bool operator <(BigNumber a, BigNumber b)
    {
        return a.m_value < b.m_value;
    }

    public static bool operator >(BigNumber a, BigNumber b)
    {
        return a.m_value > b.m_value;
    }

    public static bool operator <=(BigNumber a, BigNumber b)
    {
        return a.m_value <= b.m_value;
    }

    public static bool operator >=(BigNumber a, BigNumber b)
    {
        return a.m_value >= b.m_value;
    }

    public static BigNumber Floor(BigNumber number)
    {
        BigInteger remainder;
        BigInteger whole = BigInteger.DivRem(number.m_value, SCALE, out remainder);
        // DivRem truncates toward zero, so a negative number with a fraction steps down one more:
        // -1.5 gives -1 with remainder -0.5, then -2.
        if (remainder.Sign < 0)
        {
            whole -= 1;
        }

        return FromScaled(whole * SCALE);
    }

    public static BigNumber Ceil(BigNumber number)
    {
        BigInteger remainder;
        BigInteger whole = BigInteger.DivRem(number.m_value, SCALE, out remainder);
        // Mirrors Floor: 1.2 becomes 2, while -1.2 truncates to -1 and stays there.
        if (remainder.Sign > 0)
        {
            whole += 1;
        }

        return FromScaled(whole * SCALE);
    }

    public static BigNumber Round(BigNumber number)
    {
        BigInteger remainder;
        BigInteger whole = BigInteger.DivRem(number.m_value, SCALE, out remainder);
        // Halves round away from zero: 2.5 becomes 3, and -2.5 becomes -3 because the remainder's
        // sign is added.
        if (BigInteger.Abs(remainder) * 2 >= SCALE)
        {
            whole += remainder.Sign;
        }

        return FromScaled(whole * SCALE);
    }

    public int ToInt32()
    {
        // Truncates toward zero, then saturates at the int range instead of overflowing.
        BigInteger whole = m_value / SCALE;
        if (whole > int.MaxValue)
        {
            return int.MaxValue;
        }

        if (whole < int.MinValue)
        {
            return int.MinValue;
        }

        return (int)whole;
    }

    public double ToDouble()
    {
        BigInteger remainder;
        // Converting the whole and the fraction separately keeps the fraction's precision when the
        // scaled integer has more digits than a double holds.
        BigInteger whole = BigInteger.DivRem(m_value, SCALE, out remainder);
        return (double)whole + (double)remainder / (double)SCALE;
    }

    public float ToFloat()
    {
        return (float)ToDouble();
    }

    private static BigNumber Parse(string text)
    {
        text = text.Trim();
        // The exponent is split off first, so 1.5e3 leaves the mantissa 1.5 with exponent 3.
        int exponentAt = text.IndexOfAny(new char[] { 'e', 'E' });
        int exponent = 0;
        if (exponentAt >= 0)
        {
            exponent = int.Parse(text.Substring(exponentAt + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            text = text.Substring(0, exponentAt);
        }

        // The sign is detected before stripping; a leading + is dropped and does not count as
        // negative.
        bool negative = text.StartsWith("-");
        text = text.TrimStart('-', '+');

        int pointAt = text.IndexOf('.');
        string digits = pointAt < 0 ? text : text.Remove(pointAt, 1);
        int fractionDigits = pointAt < 0 ? 0 : text.Length - pointAt - 1;
        // Text with no digits, such as "." or "-", is rejected here; any other stray character
        // makes BigInteger.Parse throw FormatException under NumberStyles.None.
        if (digits.Length == 0)
        {
            throw new FormatException("Not a number: " + text);
        }

        BigInteger value = BigInteger.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
        // The shift aligns the digits to nine decimals. For 1.5e3, the digits 15 with one
        // fractional digit get shift 9 + 3 - 1 = 11, giving 1.5e12, that is 1500. A negative shift
        // divides and drops the extra decimals, so 1.23456789012 keeps 1.23456789.
        int shift = DECIMALS + exponent - fractionDigits;
        value = shift >= 0 ? value * BigInteger.Pow(10, shift) : value / BigInteger.Pow(10, -shift);

        return FromScaled(negative ? -value : value);
    }

    public override string ToString()
    {
        BigInteger remainder;
        // Working on the absolute value keeps the sign in one place, so -0.5 prints as -0.5 even
        // though its whole part is 0.
        BigInteger whole = BigInteger.DivRem(BigInteger.Abs(m_value), SCALE, out remainder);
        string text = (m_value.Sign < 0 ? "-" : "") + whole.ToString(CultureInfo.InvariantCulture);
        if (!remainder.IsZero)
        {
            // The fraction is left-padded to nine digits, then trailing zeros are stripped: 1.05
            // has remainder 50,000,000, padded to 050000000, printed as .05.
            text += "." + remainder.ToString(CultureInfo.InvariantCulture).PadLeft(DECIMALS, '0').TrimEnd('0');
        }

        return text;
    }

    public override bool Equals(object obj)
    {
        // Agrees with == and with GetHashCode, which hashes the same scaled integer.
        return obj is BigNumber && ((BigNumber)obj).m_value == m_value;
    }

    public override int GetHashCode()
    {
        return m_value.GetHashCode();
    }

    // saves hold the number as a plain decimal string
    public class Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Nullable BigNumber is accepted too, so optional fields share this converter.
            return objectType == typeof(BigNumber) || objectType == typeof(BigNumber?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Written as a JSON string rather than a number, so the full decimal text survives.
            writer.WriteValue(((BigNumber)value).ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    // A JSON null becomes ZERO for a plain field and null for a nullable one.
                    return objectType == typeof(BigNumber) ? (object)ZERO : null;
                case JsonToken.Integer:
                    // Integer tokens go through their invariant text rather than through double,
                    // so every digit is kept.
                    return Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.Float:
                    // Float tokens pass through double and then its round-trip text, so their
                    // precision is limited to what a double holds.
                    return (BigNumber)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    return Parse((string)reader.Value);
                default:
                    throw new JsonSerializationException("Unexpected token for BigNumber: " + reader.TokenType);
            }
        }
    }
}
