/*
 * Transforms a byte buffer in place and returns the same array, XORing each byte with the middle
 * key byte, the previous input byte plus three, and a byte from a linear congruential generator
 * seeded from the key and the buffer length.
 */
using System;

internal static class ByteScrambler
{
    public static Byte[] Scramble(Byte[] key, Byte[] data)
    {
        Byte keyByte = key[1];
        Int32 length = data.Length;
        Byte previous = (Byte)(length + 11 ^ keyByte + 7);
        // The key must hold at least three bytes; key[0] and key[2] form the low 16 bits of the
        // seed, to which the starting chain byte shifted left by three is added.
        UInt32 state = ((UInt32)key[0] | (UInt32)key[2] << 8) + ((UInt32)previous << 3);
        UInt16 bits = 0;
        for (Int32 i = 0; i < length; i++)
        {
            // Each generator step yields 16 bits, so it advances only on even indexes: the low
            // byte masks the even byte and the high byte masks the next one.
            if ((i & 1) == 0)
            {
                state = state * 214013u + 2531011u;
                bits = (UInt16)(state >> 16);
            }
            Byte mask = (Byte)bits;
            bits >>= 8;
            Byte original = data[i];
            data[i] = (Byte)(original ^ keyByte ^ previous + 3 ^ mask);
            // Chaining uses the input byte rather than the output, so the bytes must be processed
            // in order from the start.
            previous = original;
        }
        return data;
    }
}
