/*
 * Checks the bit helpers. Hi and Lo return the upper and lower half of each unsigned width (64 to
 * 32 bits, 32 to 16, 16 to 8). MakeUInt and MakeUShort join the halves, low first. The file also
 * covers bit and byte reversal and the odd test.
 */
using Daltemex.Common.Math;
using Xunit;

public class TelvidorMathTests
{
    [Fact]
    public void HiAndLoSplitEachWordWidth()
    {
        Assert.Equal(0x11223344u, TelvidorMath.Hi(0x1122334455667788UL));
        Assert.Equal(0x55667788u, TelvidorMath.Lo(0x1122334455667788UL));
        Assert.Equal((ushort)0xAABB, TelvidorMath.Hi(0xAABBCCDDu));
        Assert.Equal((ushort)0xCCDD, TelvidorMath.Lo(0xAABBCCDDu));
        Assert.Equal((byte)0x12, TelvidorMath.Hi((ushort)0x1234));
        Assert.Equal((byte)0x34, TelvidorMath.Lo((ushort)0x1234));
        // For a byte the halves are nibbles: 0xAB gives 0x0A and 0x0B.
        Assert.Equal((byte)0x0A, TelvidorMath.Hi((byte)0xAB));
        Assert.Equal((byte)0x0B, TelvidorMath.Lo((byte)0xAB));
    }

    [Fact]
    public void MakeJoinsWhatHiAndLoSplit()
    {
        // The low half comes first: MakeUInt(0x5678, 0x1234) is 0x12345678.
        Assert.Equal(0x12345678u, TelvidorMath.MakeUInt(0x5678, 0x1234));
        Assert.Equal((ushort)0xFF01, TelvidorMath.MakeUShort(0x01, 0xFF));
        uint word = 0xDEADBEEF;
        // A round trip: splitting a word and joining it again must give back the word.
        Assert.Equal(word, TelvidorMath.MakeUInt(TelvidorMath.Lo(word), TelvidorMath.Hi(word)));
    }

    [Fact]
    public void ReverseBitsMirrorsAllEightBits()
    {
        Assert.Equal((byte)0x80, TelvidorMath.ReverseBits(0x01));
        // 0x06 is 00000110, and mirrored that is 01100000, or 0x60.
        Assert.Equal((byte)0x60, TelvidorMath.ReverseBits(0x06));
        Assert.Equal((byte)0x01, TelvidorMath.ReverseBits(0x80));
        Assert.Equal((byte)0xFF, TelvidorMath.ReverseBits(0xFF));
    }

    [Fact]
    public void ReverseBytesReturnsReversedCopy()
    {
        var input = new byte[] { 1, 2, 3 };
        Assert.Equal(new byte[] { 3, 2, 1 }, TelvidorMath.ReverseBytes(input));
        // The input is unchanged, so ReverseBytes returns a new array rather than reversing in
        // place.
        Assert.Equal(new byte[] { 1, 2, 3 }, input);
        Assert.Empty(TelvidorMath.ReverseBytes(new byte[0]));
    }

    [Fact]
    public void IsOddTestsTheLowBitIncludingNegatives()
    {
        Assert.True(TelvidorMath.IsOdd(7));
        Assert.False(TelvidorMath.IsOdd(10));
        // Negative numbers count too: -3 is odd.
        Assert.True(TelvidorMath.IsOdd(-3));
        Assert.False(TelvidorMath.IsOdd(0));
    }
}
