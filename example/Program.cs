/*
 * Parses hex from the first command-line argument, prints the bytes and their CRC16 and CRC32 as
 * hex, and exits 1 with the message on ChipPersoException, otherwise 0.
 */
using System;
using Calbevex.Personalization.Chip.ChipPersonalizationAPI;
using Calbevex.Personalization.Chip.Utility;

try
{
    byte[] data = Utils.HexStringToByteArray(args[0]);
    Console.WriteLine("bytes: " + Utils.ByteArrayToHexString(data));
    Console.WriteLine("CRC16: " + Utils.ByteArrayToHexString(Utils.CRC16(data)));
    Console.WriteLine("CRC32: " + Utils.ByteArrayToHexString(Utils.CRC32(data)));
}
catch (ChipPersoException e)
{
    Console.WriteLine(e.Message);
    return 1;
}
return 0;
