using System.Runtime.CompilerServices;
using System.Security.Cryptography;

public static class HashHex
{
    public static string ToHexString(byte[] bytes)
    {
        string text = "";
        foreach (byte b in bytes)
        {
            text += $"{b:X2}";
        }
        return text;
    }

    private static SHA512 sha512 = SHA512.Create();
}
