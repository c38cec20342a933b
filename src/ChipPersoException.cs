/*
 * Message-only exception; Utils.HexStringToByteArray throws it for odd-length hex input.
 */
using System;

namespace Calbevex.Personalization.Chip.ChipPersonalizationAPI
{
    public class ChipPersoException : Exception
    {
        public ChipPersoException(string message) : base(message)
        {
        }
    }
}
