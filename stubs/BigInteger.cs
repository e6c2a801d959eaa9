// Stand-in for the outside big-integer class that ClientApp uses (no package serves it).
// Only the members ClientApp calls; the arithmetic is handed on to System.Numerics.BigInteger.
// Byte arrays are unsigned, most significant byte first; text is decimal, the only radix called.
using System.Globalization;
using Numerics = System.Numerics;

public class BigInteger
{
    private readonly Numerics.BigInteger value;

    private BigInteger(Numerics.BigInteger value)
    {
        this.value = value;
    }

    public BigInteger(byte[] bytes)
    {
        // A trailing zero after the reversal keeps the value non-negative.
        byte[] littleEndian = new byte[bytes.Length + 1];
        for (int i = 0; i < bytes.Length; i++)
            littleEndian[i] = bytes[bytes.Length - 1 - i];
        value = new Numerics.BigInteger(littleEndian);
    }

    /// <summary>Throws FormatException on text that is not an unsigned decimal number.</summary>
    public BigInteger(string text, int radix)
    {
        value = Numerics.BigInteger.Parse(text,
            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture);
    }

    public string ToString(int radix)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>The value's bytes with no leading zero bytes; none for zero.</summary>
    public byte[] getBytes()
    {
        byte[] littleEndian = value.ToByteArray();
        int length = littleEndian.Length;
        while (length > 0 && littleEndian[length - 1] == 0)
            length--;
        byte[] bytes = new byte[length];
        for (int i = 0; i < length; i++)
            bytes[i] = littleEndian[length - 1 - i];
        return bytes;
    }

    public BigInteger modPow(BigInteger exponent, BigInteger modulus)
    {
        return new BigInteger(Numerics.BigInteger.ModPow(value, exponent.value, modulus.value));
    }

    public static BigInteger operator +(BigInteger a, BigInteger b)
    {
        return new BigInteger(a.value + b.value);
    }

    public static BigInteger operator -(BigInteger a, BigInteger b)
    {
        return new BigInteger(a.value - b.value);
    }

    public static BigInteger operator *(BigInteger a, BigInteger b)
    {
        return new BigInteger(a.value * b.value);
    }

    /// <summary>The remainder, with the dividend's sign as C#'s % gives it.</summary>
    public static BigInteger operator %(BigInteger a, BigInteger m)
    {
        return new BigInteger(Numerics.BigInteger.Remainder(a.value, m.value));
    }
}
