using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Bits are like flags. They are represented by bools 
/// or 1s and 0s where 0s are represented by `false`. 
/// Bytes are lists of 8 numbers from 0-255. These are 1 byte.
/// Most notably, in the BitListToByteList you can
/// see that we pad zeroes at the end so that
/// we only use full bytes. This is taken into account
/// when reversing and unpacking the bits.
/// </summary>
public static class BitConversions
{
    /// <summary>
    /// Byte data can then be converted
    /// into a string so they can be written.\
    /// If your bits don't fit into a byte evenly,
    /// then extra zeros are added so that all 8
    /// bits can fit into a byte. It is important
    /// that when the resulting string is unpacked,
    /// that this extra space is taken into account.
    /// </summary>
    public static List<byte> BitListToByteList(this List<bool> values)
    {
        // Bits are packed least significant first: index 0 of a group of eight becomes bit 0 of
        // its byte, so [true,false,true] packs to 0b00000101 = 5.
        List<byte> _bytes = new List<byte>();
        int currIndex = 0;
        byte currByte = 0;

        foreach (bool val in values)
        {
            if (val)
            {
                currByte |= (byte)(1 << (currIndex));
            }
            currIndex++;
            // A byte is emitted only after eight bits, and the accumulator and bit index reset for
            // the next group.
            if (currIndex == 8)
            {
                _bytes.Add(currByte);
                currByte = 0;
                currIndex = 0;
            }
        }
        //this adds the last byte if bits doesn't equal 8
        if (currIndex < 8 && currIndex % 8 != 0)
        {
            // A partial final byte is flushed here with its unused high bits left zero; 10 bits
            // give 2 bytes, 16 give exactly 2 with nothing extra, and an empty list gives no
            // bytes.
            _bytes.Add(currByte);
        }
        return _bytes;
    }

    public static string ByteListToBase64(this List<byte> bytes)
    {
        // An empty byte list yields an empty string; every 3 bytes become 4 Base64 characters.
        return Convert.ToBase64String(bytes.ToArray());
    }

    /// <summary>
    /// Byte data can then be converted
    /// into a string so they can be written.\
    /// If your bits don't fit into a byte evenly,
    /// then extra zeros are added so that all 8
    /// bits can fit into a byte. It is important
    /// that when the resulting string is unpacked,
    /// that this extra space is taken into account.
    /// </summary>
    public static List<byte> Base64ToByteList(this string str)
    {
        // Throws FormatException when the text is not valid Base64.
        return Convert.FromBase64String(str).ToList();
    }

    /// <summary>
    /// Takes in a list of bytes.\
    /// These bytes are the preprocessed raw
    /// form of your string.\
    /// Returns a proper boolean list
    /// of your settings. If you added zeros
    /// to fit to the byte intervals, then
    /// the resulting list will be partially
    /// correctly padded by zeros at the end.\
    /// It is important to remember that
    /// if you added zeros, you will
    /// therefore need to discard them
    /// because they were fake.
    /// </summary>
    public static List<bool> ByteListToBitList(this List<byte> bytes)
    {
        // BitArray reads each byte least significant bit first, matching the packing order, so the
        // output always has a length that is a multiple of 8 and any padding bits come back as
        // trailing false values.
        System.Collections.BitArray bitArray = new System.Collections.BitArray(bytes.ToArray());
        List<bool> unPackedBits = new List<bool>();
        for (int i = 0; i < bitArray.Length; i++)
        {
            unPackedBits.Add(bitArray[i]);
        }
        return unPackedBits;
    }
}
