/*
 * Turns a string into a Guid from its SHA-256 hash, so equal text gives equal ids.
 */
using System.Security.Cryptography;
using System.Text;

namespace EvraNix.Chat.Extensions;

public static class GuidExtensions
{
    public static Guid ToGuid(this string text)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
        Span<byte> guidBytes = stackalloc byte[16];
        for (int i = 0; i < 16; i++)
            guidBytes[i] = (byte)(hash[i] ^ hash[i + 16]);
        return new Guid(guidBytes); // Guaranteed deterministic
    }
}
