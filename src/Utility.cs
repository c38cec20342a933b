/*
 * Computes checksums and does byte-level conversions for the chip personalization code:
 * table-driven CRC-16 and CRC-32, hex string conversion, XOR, zero padding, one-byte rotation and
 * 16-byte chunking. CRC16 and CRC32 each fill a 256-entry lookup table in their constructor, and
 * ComputeChecksum then reads one table entry per input byte. The static Utils.CRC16 and
 * Utils.CRC32 wrappers build a new instance on every call, so the table is rebuilt each time. The
 * only state kept between calls is each CRC instance's table and starting value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calbevex.Personalization.Chip.ChipPersonalizationAPI;

namespace Calbevex.Personalization.Chip.Utility
{
    public class Constants
    {
        public const string HexFormat = "HEX";
        public const string ASCIIFormat = "ASCII";
        public const string BinaryFormat = "Binary";
    }
    /*
    === CRC16 ===
    Description: Cyclic Redundancy Check is a function for deriving check values to identifiy
    inadvertnt change during transmission or to identify a change from original data.
    Every possible CRC value is precomputed and stored in a table and then
    extracted at runtime with a single lookup.
     */
    public class CRC16
    {
        /// <summary>
        /// Holds one precomputed register update for each possible index byte, so ComputeChecksum
        /// does a single lookup per input byte instead of eight bit steps.
        /// </summary>
        private readonly ushort[] table = new ushort[256];

        /// <summary>
        /// Starting register value for every ComputeChecksum call. It is never reassigned, so calls
        /// on one instance do not affect each other.
        /// </summary>
        private ushort _crc = 0x6363;
        
        public CRC16(Crc16Mode mode)
        {
            // The enum value itself is used as the polynomial, in the right-shifting
            // (least-significant-bit-first) form that the loop below expects.
            ushort poly = Convert.ToUInt16(mode);
            ushort temp;
            ushort a;

            for (ushort i = 0; i < this.table.Length; ++i)
            {
                temp = 0;
                a = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // Checks the low bit of register XOR data, one bit per step, which gives the
                    // same table as the usual shift-and-XOR method. Entry 0 always comes out as 0.
                    if (((temp ^ a) & 0x0001) != 0)
                    {
                        temp = (ushort)((temp >> 1) ^ poly);
                    }
                    else
                    {
                        temp >>= 1;
                    }

                    a >>= 1;
                }
                this.table[i] = temp;

            }
        }

        public ushort ComputeChecksum(params byte[] bytes)
        {
            ushort crc = this._crc;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The cast to byte keeps only the low eight bits, so the index is the register's
                // low byte XOR the input byte.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ this.table[index]);
            }
            // No final XOR is applied, so an empty input returns 0x6363 unchanged.
            return crc;
        }

        public byte[] ComputeChecksumBytes(params byte[] bytes)
        {
            // BitConverter uses the machine's byte order, so on a little-endian machine the low
            // byte of the checksum comes first in the two returned bytes.
            return BitConverter.GetBytes(this.ComputeChecksum(bytes));
        }
    }

    public class CRC32
    {
        uint[] table;
        public CRC32()
        {
            // Used as the shifting polynomial in the same least-significant-bit-first form as
            // CRC16.
            uint poly = 0xEDB88320;
            table = new uint[256];
            uint temp = 0;
            for (uint i = 0; i < table.Length; ++i)
            {
                temp = i;
                for (int j = 8; j > 0; --j)
                {
                    if ((temp & 1) == 1)
                    {
                        temp = ((temp >> 1) ^ poly);
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }

        public uint ComputeChecksum(byte[] bytes)
        {
            // The register starts with all bits set, and it is returned without a final inversion,
            // so an empty input gives 0xFFFFFFFF.
            uint crc = 0xffffffff;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte index = (byte)((crc & 0xff) ^ bytes[i]);
                crc = (crc >> 8) ^ table[index];
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
    }

    public enum Crc16Mode : ushort { Standard = 0xA001, CcittKermit = 0x8408 };


    public class Utils
    {
        public static void VailidateFormatValue(string value)
        {
            // The comparison is exact and case-sensitive, so "hex" is rejected. A null value
            // throws NullReferenceException from Equals before the check runs.
            if (!value.Equals(Constants.ASCIIFormat) && !value.Equals(Constants.BinaryFormat) && !value.Equals(Constants.HexFormat))
            {
                throw new Exception("format not supported");
            }
        }

        public static bool GetBit(byte b, int bitNumber)
        {
            // Bit 0 of a BitArray is the least significant bit, so GetBit(0x01, 0) is true. A
            // bitNumber outside 0 to 7 throws ArgumentOutOfRangeException.
            var bitArray = new BitArray(new byte[] { b });
            return bitArray.Get(bitNumber);
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            if (hex == null)
            {
                // A null input gives an empty array instead of an exception.
                return new byte[] { };
            }

            // Only leading and trailing spaces are trimmed. Spaces inside the string stay in place
            // and end up inside a parsed pair.
            hex = hex.Trim(' ');

            int NumberChars = hex.Length;
            // Each output byte needs two characters, so "ABC" (length 3) is rejected.
            if ((NumberChars % 2) != 0)
            {
                throw new ChipPersoException("Hex string to byte array error, odd number of bytes.");
            }
            var bytes = new byte[NumberChars / 2];
            for (var i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        public static string ByteArrayToHexString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length * 2);
            foreach (var b in ba)
                hex.AppendFormat("{0:x2}", b);
            // Two lowercase digits per byte are upper-cased at the end, so {0x0A, 0xFF} becomes
            // "0AFF".
            return hex.ToString().ToUpper();
        }

        public static string ByteToHexString(byte ba)
        {
            var hex = new StringBuilder(2);
            hex.AppendFormat("{0:x2}", ba);
            return hex.ToString().ToUpper();
        }

        /// <summary>
        /// Performs a ExclusiveOR on two arrays and returns the result
        /// </summary>
        /// <param name="arr1">First Array</param>
        /// <param name="arr2">Second Array</param>
        /// <returns>An array of the result</returns>
        public static byte[] exclusiveOR(byte[] arr1, byte[] arr2)
        {
            //ensure arrays are of equal length
            if (arr1.Length != arr2.Length)
            {
                throw new System.ArgumentException("arr1 and arr2 are not the same length");
            }

            byte[] temp = new byte[arr1.Length];
            for (int i = 0; i < arr1.Length; i++)
            {
                temp[i] = (byte)(arr1[i] ^ arr2[i]);
            }
            return temp;
        }

        public static byte[] getLittleEndianByteArrayFromInt(int intValue)
        {
            // Only the three lowest bytes are kept, lowest byte first; the top byte is dropped.
            // For example, 0x12345678 gives {0x78, 0x56, 0x34}.
            byte[] intBytes = new byte[3] {
                0x00, 0x00, 
                (byte)(intValue >> 16)
            };
            intBytes[1] = (byte)(intValue >> 8);
            intBytes[0] = (byte)intValue;

            return intBytes;
        }

        public static byte[] PadToMultiple16With0(byte[] data)
        {
            List<byte> outputBuffer = new List<byte>();
            outputBuffer.AddRange(data);

            // A length that is already a multiple of 16, including an empty input, gets no
            // padding.
            if (outputBuffer.Count % 16 != 0)
            {
                // For 20 bytes: 16 - (20 % 16) = 12 zero bytes are added, giving 32.
                int numBytesToPad = 16 - (outputBuffer.Count % 16);
                for (int paddingBytes = 0; paddingBytes < numBytesToPad; paddingBytes++)
                    outputBuffer.Add(0x00);
            }

            return outputBuffer.ToArray();
        }

        public static byte[] PadToMultiple8With0(byte[] data)
        {
            List<byte> outputBuffer = new List<byte>();
            outputBuffer.AddRange(data);
            
            if (outputBuffer.Count % 8 != 0)
            {
                // For 13 bytes: 8 - (13 % 8) = 3 zero bytes are added, giving 16.
                int numBytesToPad = 8 - (outputBuffer.Count % 8);
                for (int paddingBytes = 0; paddingBytes < numBytesToPad; paddingBytes++)
                    outputBuffer.Add(0x00);
            }

            return outputBuffer.ToArray();
        }

        /// <summary>
        /// return the multiple of 8 byte zeros
        /// </summary>
        /// <param name="data">input byte array</param>
        /// <returns>byte array, containes the padding zeros</returns>
        public static byte[] getPadBufferToMultiple8With0(byte[] data)
        {
            List<byte> outputBuffer = new List<byte>();

            // Returns only the padding, not the data. For example, 13 bytes give three zeros and 8
            // bytes give an empty array.
            if (data.Length % 8 != 0)
            {
                int numBytesToPad = 8 - (data.Length % 8);
                for (int paddingBytes = 0; paddingBytes < numBytesToPad; paddingBytes++)
                    outputBuffer.Add(0x00);
            }

            return outputBuffer.ToArray();
        }
        

        public static byte[] rotateBuffer8BitsLeft(byte[] data)
        {
            byte[] temp = new byte[data.Length];
            // Shifts every byte one place toward the front and moves the first byte to the end, so
            // {1, 2, 3} becomes {2, 3, 1}. An empty array makes the copy length -1, which throws.
            Array.Copy(data, 1, temp, 0, data.Length - 1);
            Array.Copy(data, 0, temp, temp.Length - 1, 1);
            return temp;
        }

        public static byte[] rotateBuffer8BitsRight(byte[] data)
        {
            byte[] temp = new byte[data.Length];
            // Moves the last byte to the front, so {1, 2, 3} becomes {3, 1, 2}.
            Array.Copy(data, 0, temp, 1, data.Length - 1);
            Array.Copy(data, data.Length - 1, temp, 0, 1);
            return temp;
        }

        public static List<byte[]> SplitArray(byte[] data)
        {
            List<byte[]> splittedArray = new List<byte[]>();
            int bytesCopied = 0;
            while (data.Length - bytesCopied > 0)
            {
                byte[] chunk = null;

                // Full 16-byte chunks come first and the remainder forms the last chunk. For
                // example, 40 bytes give chunks of 16, 16 and 8, and an empty input gives an empty
                // list.
                if (data.Length - bytesCopied > 16)
                {
                    chunk = new byte[16];
                }

                else
                {
                    chunk = new byte[data.Length - bytesCopied];
                }
                System.Buffer.BlockCopy(data, bytesCopied, chunk, 0, chunk.Length);
                bytesCopied = bytesCopied + chunk.Length;
                splittedArray.Add(chunk);
            }
            return splittedArray;
        }


        public static byte[] CRC16(byte[] data)
        {
            // A new instance rebuilds its lookup table on every call. The result is the two
            // checksum bytes in machine byte order.
            CRC16 crc16 = new CRC16(Crc16Mode.CcittKermit);
            return crc16.ComputeChecksumBytes(data);
        }

        public static byte[] CRC32(byte[] data)
        {
            // Returns the four checksum bytes in machine byte order.
            CRC32 crc32 = new CRC32();
            return crc32.ComputeChecksumBytes(data);
        }
    }
}
