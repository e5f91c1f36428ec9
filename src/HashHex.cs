/*
 * Formats byte arrays as uppercase hex and holds one SHA512 instance created when the class
 * initializes.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

public static class HashHex
{
    public static string ToHexString(byte[] bytes)
    {
        // Each byte adds two uppercase digits: {0x0A, 0xFF} gives "0AFF".
        string hex = "";
        foreach (byte b in bytes)
        {
            hex += $"{b:X2}";
        }
        return hex;
    }

    private static SHA512 sha512 = SHA512.Create();
}
