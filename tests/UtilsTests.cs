/*
 * Checks the Utils byte helpers with xUnit: hex conversion, CRCs, format names, bits, XOR,
 * little-endian packing, padding, rotation and splitting. Each test compares exact bytes, lengths
 * or exception types.
 */
using System;
using System.Text;
using Calbevex.Personalization.Chip.ChipPersonalizationAPI;
using Calbevex.Personalization.Chip.Utility;
using Xunit;

public class UtilsTests
{
    [Theory]
    [InlineData("0000", new byte[] { 0xA0, 0x1E })]
    [InlineData("1234", new byte[] { 0x26, 0xCF })]
    public void CRC16GivesCrcALowByteFirst(string hex, byte[] expected)
    {
        Assert.Equal(expected, Utils.CRC16(Utils.HexStringToByteArray(hex)));
    }

    [Fact]
    public void CRC32GivesComplementOfStandardCheckValue()
    {
        // The input is the conventional CRC check string "123456789"; the bytes are compared in
        // the order CRC32 returns them.
        Assert.Equal(new byte[] { 0xD9, 0xC6, 0x0B, 0x34 }, Utils.CRC32(Encoding.ASCII.GetBytes("123456789")));
    }

    [Fact]
    public void HexTextAndBytesRoundTrip()
    {
        // Surrounding spaces and lowercase digits are accepted, output comes back uppercase, and
        // null gives an empty array.
        byte[] bytes = Utils.HexStringToByteArray(" 0a1B ");
        Assert.Equal(new byte[] { 0x0A, 0x1B }, bytes);
        Assert.Equal("0A1B", Utils.ByteArrayToHexString(bytes));
        Assert.Equal("FF", Utils.ByteToHexString(0xff));
        Assert.Empty(Utils.HexStringToByteArray(null));
    }

    [Fact]
    public void OddNumberOfHexDigitsThrows()
    {
        Assert.Throws<ChipPersoException>(() => Utils.HexStringToByteArray("ABC"));
    }

    [Theory]
    [InlineData(Constants.HexFormat)]
    [InlineData(Constants.ASCIIFormat)]
    [InlineData(Constants.BinaryFormat)]
    public void KnownFormatNamesAreAccepted(string format)
    {
        Utils.VailidateFormatValue(format);
    }

    [Fact]
    public void UnknownFormatNameThrows()
    {
        // Assert.Throws needs the exact type, so this pins a plain Exception, not
        // ChipPersoException.
        Exception e = Assert.Throws<Exception>(() => Utils.VailidateFormatValue("hex"));
        Assert.Equal("format not supported", e.Message);
    }

    [Fact]
    public void GetBitCountsFromLeastSignificant()
    {
        // Index 0 is the least significant bit: 0x01 has bit 0 set, bit 7 clear.
        Assert.True(Utils.GetBit(0x01, 0));
        Assert.False(Utils.GetBit(0x01, 7));
    }

    [Fact]
    public void ExclusiveORCombinesBuffers()
    {
        // Bytes pair up: 0x0F^0xF0 = 0xFF, 0xAA^0xAA = 0x00; unequal lengths throw.
        Assert.Equal(new byte[] { 0xFF, 0x00 }, Utils.exclusiveOR(new byte[] { 0x0F, 0xAA }, new byte[] { 0xF0, 0xAA }));
        Assert.Throws<ArgumentException>(() => Utils.exclusiveOR(new byte[1], new byte[2]));
    }

    [Fact]
    public void LittleEndianIntKeepsLowThreeBytes()
    {
        // 0x7F123456 yields 56 34 12: low byte first, top byte dropped.
        Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, Utils.getLittleEndianByteArrayFromInt(0x7F123456));
    }

    [Fact]
    public void PaddingFillsWithZerosToMultiple()
    {
        Assert.Equal(32, Utils.PadToMultiple16With0(new byte[20]).Length);
        Assert.Equal(16, Utils.PadToMultiple16With0(new byte[16]).Length);
        Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }, Utils.PadToMultiple8With0(new byte[] { 1 }));
        Assert.Equal(16, Utils.PadToMultiple8With0(new byte[16]).Length);
        // Only the zero fill comes back: 13 bytes need 3 to reach 16, 16 need none.
        Assert.Equal(new byte[3], Utils.getPadBufferToMultiple8With0(new byte[13]));
        Assert.Empty(Utils.getPadBufferToMultiple8With0(new byte[16]));
    }

    [Fact]
    public void RotationMovesOneByte()
    {
        // Left moves the first byte to the end; right moves the last to the front.
        Assert.Equal(new byte[] { 2, 3, 1 }, Utils.rotateBuffer8BitsLeft(new byte[] { 1, 2, 3 }));
        Assert.Equal(new byte[] { 3, 1, 2 }, Utils.rotateBuffer8BitsRight(new byte[] { 1, 2, 3 }));
    }

    [Fact]
    public void SplitArrayCutsSixteenByteChunks()
    {
        var chunks = Utils.SplitArray(new byte[40]);
        // 40 bytes give two 16-byte chunks, then the 8-byte remainder.
        Assert.Equal(new[] { 16, 16, 8 }, chunks.ConvertAll(c => c.Length));
    }
}
