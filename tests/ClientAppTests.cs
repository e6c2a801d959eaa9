/*
 * Checks ClientApp's byte-array arithmetic helpers and its random number against values worked by
 * hand or by BigInteger. Most operands are 128-byte big-endian arrays built by Card. Card pads the
 * given low bytes in front through VyrovnaniByteArr, so the padding test also underlies the other
 * tests. CombaOpt and String2ArrReverse are checked in little-endian order instead.
 */
using System.Linq;
using PelneLia.Client;
using Xunit;
using Big = System.Numerics.BigInteger;

/// <summary>The card's random numbers and the byte-array rules the operations rest on.</summary>
public class ClientAppTests
{
    /// <summary>A 128-byte big-endian array whose last bytes are the given ones.</summary>
    static byte[] Card(params byte[] low)
    {
        // For example, Card(0, 255, 255) gives 125 zero bytes followed by 0, 255, 255, which is
        // the value 0xFFFF.
        return ClientApp.VyrovnaniByteArr(low, 128);
    }

    [Fact]
    public void GetRandomReturnsA1024BitNumberFromTheCard()
    {
        string first = new ClientApp().GetRandom();
        string second = new ClientApp().GetRandom();

        Assert.StartsWith("Random: ", first);
        // Whatever follows the prefix must parse as a decimal number in the range [0, 2^1024).
        Big value = Big.Parse(first.Substring("Random: ".Length));
        Assert.True(value >= 0 && value < Big.Pow(2, 1024));
        // The two calls use separate ClientApp instances and must give different numbers, so a
        // fixed reply fails this test.
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void ArrAddSimpleCarriesAcrossBytes()
    {
        // 0x00FFFF + 0x000001 = 0x010000, which carries through two bytes. The modulus 0xFFFFFF is
        // larger than the sum, so the unreduced sum is expected.
        Assert.Equal(Card(1, 0, 0), ClientApp.ArrAddSimple(Card(0, 255, 255), Card(0, 0, 1), Card(255, 255, 255)));
    }

    [Fact]
    public void ArrSubSimpleSubtractsOrAddsTheModulusFirstOrGivesZero()
    {
        byte[] modulus = Card(1, 0, 1);
        // a > b, borrowing across bytes.
        Assert.Equal(Card(0, 255, 255), ClientApp.ArrSubSimple(Card(1, 0, 0), Card(0, 0, 1), modulus));
        // a < b: (modulus + a) - b.
        Assert.Equal(Card(0, 254, 255), ClientApp.ArrSubSimple(Card(0, 0, 1), Card(0, 1, 3), modulus));
        // a = b.
        Assert.Equal(new byte[128], ClientApp.ArrSubSimple(Card(7, 7), Card(7, 7), modulus));
    }

    [Fact]
    public void CombaOptCarriesIntoTheTopByte()
    {
        // 3 * 200 = 600 = 0x0258, which little-endian is {88, 2}. In both cases the product has
        // twice as many bytes as each operand.
        Assert.Equal(new byte[] { 88, 2 }, ClientApp.CombaOpt(new byte[] { 3 }, new byte[] { 200 }, 1));
        // 0xFFFF * 0xFFFF = 0xFFFE0001, little-endian.
        Assert.Equal(new byte[] { 1, 0, 254, 255 }, ClientApp.CombaOpt(new byte[] { 255, 255 }, new byte[] { 255, 255 }, 2));
    }

    [Fact]
    public void RedukceByteArrKeepsOneLeadingZero()
    {
        // Three leading zeros shrink to one. An all-zero input of five bytes shrinks to two zero
        // bytes, not to one.
        Assert.Equal(new byte[] { 0, 5, 7 }, ClientApp.RedukceByteArr(new byte[] { 0, 0, 0, 5, 7 }));
        Assert.Equal(new byte[] { 0, 0 }, ClientApp.RedukceByteArr(new byte[5]));
        byte[] noLeadingZero = { 9, 0, 1 };
        // With no leading zero, the same array instance comes back, not a copy.
        Assert.Same(noLeadingZero, ClientApp.RedukceByteArr(noLeadingZero));
    }

    [Fact]
    public void VyrovnaniByteArrPadsInFront()
    {
        Assert.Equal(new byte[] { 0, 0, 5, 7 }, ClientApp.VyrovnaniByteArr(new byte[] { 5, 7 }, 4));
        // An array already at the target length comes back with equal contents.
        Assert.Equal(new byte[] { 5, 7 }, ClientApp.VyrovnaniByteArr(new byte[] { 5, 7 }, 2));
    }

    [Fact]
    public void UrciVetsiIntComparesValuesNotLengths()
    {
        // Leading zeros are ignored and equal values give true, so the method answers "greater
        // than or equal".
        Assert.True(ClientApp.UrciVetsiInt(new byte[] { 0, 0, 5 }, new byte[] { 0, 5 }));    // equal
        Assert.False(ClientApp.UrciVetsiInt(new byte[] { 0, 0, 4 }, new byte[] { 0, 5 }));   // smaller
        // {1, 0, 0} is 65536 and {0, 255} is 255.
        Assert.True(ClientApp.UrciVetsiInt(new byte[] { 1, 0, 0 }, new byte[] { 0, 255 }));  // no leading zero, longer
        Assert.False(ClientApp.UrciVetsiInt(new byte[] { 1, 0 }, new byte[] { 2, 0 }));      // no leading zero, same length
        Assert.True(ClientApp.UrciVetsiInt(new byte[4], new byte[] { 0, 0 }));               // all zeros
        Assert.False(ClientApp.UrciVetsiInt(new byte[4], new byte[] { 0, 1 }));
    }

    [Fact]
    public void String2ArrReversePutsTheLeastSignificantByteFirst()
    {
        // 66051 = 0x010203. Its bytes come back least significant first, padded with zeros up to
        // 128 bytes. The static ClientApp.length records the 3 significant bytes.
        byte[] bytes = ClientApp.String2ArrReverse("66051");    // 0x010203

        Assert.Equal(3, ClientApp.length);
        Assert.Equal(new byte[] { 3, 2, 1 }, bytes.Take(3));
        Assert.Equal(128, bytes.Length);
        Assert.All(bytes.Skip(3), b => Assert.Equal(0, b));
    }

    [Fact]
    public void EveryMultiplicationReturnsTheWholeProductOf128ByteOperands()
    {
        // a is 128 bytes of 0xFF and b counts down from 255, so their product fills 256 bytes.
        // small has 126 leading zeros and leadingZero has one, which tests how the methods handle
        // leading zeros.
        byte[] a = Card(Enumerable.Repeat((byte)0xFF, 128).ToArray());
        byte[] b = Card(Enumerable.Range(0, 128).Select(i => (byte)(255 - i)).ToArray());
        byte[] small = Card(0xAB, 0xCD);    // 126 leading zeros
        byte[] leadingZero = Card(Enumerable.Repeat((byte)0xFF, 127).ToArray());
        // The bytes are reversed to little-endian and a zero byte is appended, so BigInteger reads
        // them as non-negative.
        System.Func<byte[], Big> value = bytes => new Big(bytes.Reverse().Concat(new byte[1]).ToArray());

        foreach (System.Func<byte[], byte[], byte[]> multiply in new System.Func<byte[], byte[], byte[]>[] {
            ClientApp.ArrMultiSimple, ClientApp.ArrMultiObecne, ClientApp.ArrMultiObecneOpt, ClientApp.ArrMultiObecneOpt2 })
        {
            Assert.Equal(value(a) * value(b), value(multiply(a, b)));
            Assert.Equal(value(small) * value(b), value(multiply(small, b)));
            Assert.Equal(value(leadingZero) * value(b), value(multiply(leadingZero, b)));
        }
    }
}
